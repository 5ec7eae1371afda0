/*
 * Routes each probe operation from callers to a per-probe command interface. Connect gets an
 * interface from the factory and tracks it by descriptor while it connects, so CancelConnection
 * can reach it. Once connected, the interface is registered under the handle it reports. Later
 * calls look that handle up and do one of three things: run the work on the caller's thread,
 * enqueue it, or enqueue it through EnqueueWait. An unknown or invalid handle turns a call into a
 * no-op or a default value. Discovery and mode support go straight to the enumerator.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Ralsanex.Fip.Api.Abstractions;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Fip
{
    internal class FipApi : IFipApi
    {
        private readonly FipEnumerators _fipEnumerator;
        private readonly FipCommandInterfaceFactory _commandInterfaceFactory;
        /// <summary>
        /// Connected interfaces keyed by the handle each reported after connecting; GetInterface
        /// only ever finds entries here.
        /// </summary>
        private readonly Dictionary<FipHandle, FipCommandInterfaceBase> _fipCommandInterfaces;
        /// <summary>
        /// Interfaces whose Connect call is still in progress, keyed by descriptor. An entry exists
        /// only for the duration of Connect, which lets CancelConnection reach it and makes a
        /// second concurrent Connect to the same descriptor throw.
        /// </summary>
        private readonly Dictionary<FipDescriptor, FipCommandInterfaceBase> _fipConnectingCommandInterfaces;

        public FipApi(FipEnumerators fipEnumerator, FipCommandInterfaceFactory commandInterfaceFactory)
        {
            _fipEnumerator = fipEnumerator;
            _commandInterfaceFactory = commandInterfaceFactory;
            _fipCommandInterfaces = new Dictionary<FipHandle, FipCommandInterfaceBase>();
            _fipConnectingCommandInterfaces = new Dictionary<FipDescriptor, FipCommandInterfaceBase>();
        }

        public bool SupportMode(FipMode mode) => _fipEnumerator.SupportMode(mode);

        public IList<FipDescriptor> GetFips(FipFilter filter) => _fipEnumerator.GetFips(filter);

        public FipHandle Connect(ConnectParameters connectParameters)
        {
            // The factory returns null for every mode except Wifi, which yields FipHandle.Invalid
            // without touching either dictionary.
            var commandInterface = _commandInterfaceFactory.CreateCommandInterface(connectParameters);
            if (commandInterface == null) return FipHandle.Invalid;
            // Checked before registering, so the throw leaves the connect already in progress and
            // its entry untouched.
            if (_fipConnectingCommandInterfaces.ContainsKey(connectParameters.Descriptor))
                throw new Exception("Trying to connect simultaneously to the same probe");
            try
            {
                // Registered before Connect runs so that a CancelConnection call made while
                // Connect is still working can find this interface.
                _fipConnectingCommandInterfaces[connectParameters.Descriptor] = commandInterface;
                commandInterface.Connect(connectParameters);
            }
            catch (Exception e)
            {
                // A failed connect is logged and reported as Invalid instead of propagating; the
                // finally block still clears the connecting entry.
                Log.LogException(this, e);
                return FipHandle.Invalid;
            }
            finally
            {
                _fipConnectingCommandInterfaces.Remove(connectParameters.Descriptor);
            }

            // Connect returning normally is not enough: only a handle whose status is Connected
            // gets registered. Any other status disposes the interface and returns Invalid.
            if (commandInterface.Handle.ConnectionStatus == FipConnectionStatus.Connected)
            {
                _fipCommandInterfaces[commandInterface.Handle] = commandInterface;
                return commandInterface.Handle;
            }

            commandInterface.Dispose();
            return FipHandle.Invalid;
        }

        public FipOptionsOperationResult ProcessOptions(FipHandle handle)
        {
            // An unregistered handle reports None rather than throwing.
            if (!_fipCommandInterfaces.TryGetValue(handle, out var commandInterface)) return FipOptionsOperationResult.None;
            return commandInterface.ProcessOptions();
        }

        public bool CancelConnection(ConnectParameters connectParameters)
        {
            // False when no Connect for this descriptor is in progress; true only means
            // CancelConnection was called on the interface.
            if (!_fipConnectingCommandInterfaces.TryGetValue(connectParameters.Descriptor, out var commandInterface)) return false;
            commandInterface.CancelConnection();
            return true;
        }

        public void Disconnect(FipHandle handle)
        {
            if (!_fipCommandInterfaces.TryGetValue(handle, out var commandInterface)) return;
            // Removed before the shutdown is queued, so GetInterface stops finding this handle at
            // once and later calls on it are ignored while the queued stop-and-dispose runs.
            _fipCommandInterfaces.Remove(handle);
            commandInterface.EnqueueWait(() =>
            {
                commandInterface.StopLiveVideo();
                commandInterface.StopSampling();
                commandInterface.Dispose();
            });
        }

        public FipFirmwareUpdate UpdateFirmware(FipHandle handle)
            => GetValueOnCommandInterface(handle, commandInterface => commandInterface.UpdateFirmware());

        public CaptureState Capture(FipHandle handle, CaptureParameters captureParameters)
        {
            var anInterface = GetInterface(handle);
            if (anInterface == null) return CaptureState.Unknown;
            // InitializeCapture decides whether this capture waits for the capture button (the
            // intercept path) or runs right away through the queue.
            captureParameters.InitializeCapture(handle, out var shouldIntercept);
            if (shouldIntercept)
            {
                // Auto capture is switched on only around the button wait and switched off again
                // once the intercept path returns, whether it ended in a capture or a cancel.
                SetAutoCapture(handle, autoCaptureEnabled: true);
                var captureState = InterceptCaptureButton(handle, captureParameters);
                SetAutoCapture(handle, autoCaptureEnabled: false);
                return captureState;
            }

            var state = CaptureState.Unknown;
            // The local state is read as soon as the helper returns. It holds the interface's
            // result only if the queued action has run by then; otherwise, as with an unknown
            // handle, it stays Unknown.
            DoActionOnCommandInterfaceAndWait(handle, x => state = x.Capture(captureParameters));
            return state;
        }

        private CaptureState InterceptCaptureButton(FipHandle handle, CaptureParameters captureParameters)
        {
            // Flag flipped by the button callback and polled by the task below.
            var capture = false;
            handle.Sample.InterceptCaptureButton(() => capture = true);
            // Result blocks the calling thread until the polling loop finishes.
            return TaskRunner.Current.Run(() =>
            {
                // Polls every 100 ms with no timeout, so it keeps waiting until either the button
                // callback fires or the parameters report cancellation.
                while (!captureParameters.Cancelled && !capture)
                    TaskRunner.Current.Sleep(100);
                if (captureParameters.Cancelled)
                {
                    // On cancel, the interception is given a null callback before Cancel is
                    // returned.
                    handle.Sample.InterceptCaptureButton(null);
                    return CaptureState.Cancel;
                }
                // After a press, this re-enters Capture with the same parameters, so
                // InitializeCapture is consulted again before the queued capture runs.
                return Capture(handle, captureParameters);
            }).Result;
        }

        public void StartLiveVideo(FipHandle handle)
            => DoActionOnCommandInterfaceAndWait(handle, commandInterface => commandInterface.StartLiveVideo());

        public void StopLiveVideo(FipHandle handle)
            => DoActionOnCommandInterface(handle, commandInterface => commandInterface.StopLiveVideo());

        public void StartSampling(FipHandle handle)
            => DoActionOnCommandInterface(handle, commandInterface => commandInterface.StartSampling());

        public void StopSampling(FipHandle handle)
            => DoActionOnCommandInterface(handle, commandInterface => commandInterface.StopSampling());

        public bool CanChangeAutoCenter(FipHandle handle)
            => GetValueOnCommandInterface(handle, commandInterface => commandInterface.CanChangeAutoCenter());

        public bool CanChangeAutoFocus(FipHandle handle)
            => GetValueOnCommandInterface(handle, commandInterface => commandInterface.CanChangeAutoFocus());

        public bool CanChangeAutoCapture(FipHandle handle)
            => GetValueOnCommandInterface(handle, commandInterface => commandInterface.CanChangeAutoCapture());

        public bool CanChangeAutoAnalysis(FipHandle handle)
            => GetValueOnCommandInterface(handle, commandInterface => commandInterface.CanChangeAutoAnalysis());

        public bool CanChangeMagnification(FipHandle handle)
            => GetValueOnCommandInterface(handle, commandInterface => commandInterface.CanChangeMagnification());

        public bool CanChangeBrightness(FipHandle handle)
            => GetValueOnCommandInterface(handle, commandInterface => commandInterface.CanChangeBrightness());

        public void SetAutoCenter(FipHandle handle, bool autoCenterEnabled)
            => SetControlOnCommandInterface(handle, commandInterface => commandInterface.SetAutoCenter(autoCenterEnabled));

        public void SetAutoFocus(FipHandle handle, bool autoFocusEnabled)
            => SetControlOnCommandInterface(handle, commandInterface => commandInterface.SetAutoFocus(autoFocusEnabled));

        public void SetAutoCapture(FipHandle handle, bool autoCaptureEnabled)
            => SetControlOnCommandInterface(handle, commandInterface => commandInterface.SetAutoCapture(autoCaptureEnabled));

        public void SetAutoAnalysis(FipHandle handle, bool autoAnalysisEnabled)
            => SetControlOnCommandInterface(handle, commandInterface => commandInterface.SetAutoAnalysis(autoAnalysisEnabled));

        public void SetAutoBrightness(FipHandle handle, bool autoBrightnessEnabled)
            => SetControlOnCommandInterface(handle, commandInterface => commandInterface.SetAutoBrightness(autoBrightnessEnabled));

        public void SetMagnification(FipHandle handle, Magnification magnification)
            => SetControlOnCommandInterface(handle, commandInterface => commandInterface.SetMagnification(magnification));

        public void SetBrightness(FipHandle handle, int brightness)
            => SetControlOnCommandInterface(handle, commandInterface => commandInterface.SetBrightness(brightness));

        public ICmaxDrawable GetImage(FipHandle handle)
        {
            var commandInterface = GetInterface(handle);
            if (commandInterface == null) return null;
            // Live video is started directly, not through the queue, before the frame is read; an
            // unknown handle gives null.
            commandInterface.StartLiveVideo();
            return commandInterface.GetImage();
        }

        public IRefreshableReference GetLiveImage(FipHandle fipHandle)
        {
            var commandInterface = GetInterface(fipHandle);
            if (commandInterface == null) return null;
            commandInterface.StartLiveVideo();
            return commandInterface.GetLiveImage();
        }

        public ICmaxDrawable GetPolarityContinuityImage(FipHandle handle) => GetValueOnCommandInterface(handle, commandInterface => commandInterface.GetPolarityContinuityImage());

        public void ResetAutoFocus(FipHandle handle)
            => SetControlOnCommandInterface(handle, commandInterface => commandInterface.ResetAutoFocus());

        public void SetLed(FipHandle handle, FipLedState state, FipLedColor color)
            => DoActionOnCommandInterface(handle, commandInterface => commandInterface.SetLed(state, color));

        public void SetTestConfig(FipHandle handle, ITestConfig testConfig, TestParameters testParameters)
        {
            // A null config is ignored entirely, so neither the handle nor the interface is
            // updated.
            if (testConfig == null) return;
            // Stored on the handle before the interface lookup, so the handle keeps the config
            // even when no interface is registered for it.
            handle.SetTestConfig(testConfig);
            DoActionOnCommandInterface(handle, commandInterface => commandInterface.SetTestConfig(testConfig, testParameters));
        }

        public void SetPowerSaveMode(FipHandle handle, bool powerSaveMode)
            => DoActionOnCommandInterface(handle, commandInterface => commandInterface.SetPowerSaveMode(powerSaveMode));

        public void DismissCaptureButton(FipHandle handle)
            => DoActionOnCommandInterface(handle, commandInterface => commandInterface.ResetCaptureButton());

        public void SetAutonomousProbe(FipHandle handle, AutonomousParameters autonomousParameters)
            => DoActionOnCommandInterface(handle, commandInterface => commandInterface.SetAutonomous(autonomousParameters));

        public void DisplayMfOverlay(FipHandle handle, bool display)
            => DoActionOnCommandInterface(handle, commandInterface => commandInterface.SetMfOverlay(display));


        private FipCommandInterfaceBase GetInterface(FipHandle handle)
            => !handle.IsValid || !_fipCommandInterfaces.ContainsKey(handle) ? null : _fipCommandInterfaces[handle];

        /// <summary>
        /// Runs the action synchronously on the caller's thread.
        /// </summary>
        internal void SetControlOnCommandInterface(FipHandle handle, Action<FipCommandInterfaceBase> action)
        {
            var commandInterface = GetInterface(handle);
            if (commandInterface == null) return;
            action.Invoke(commandInterface);
        }

        /// <summary>
        /// Enqueues the action on the interface's own queue and returns without waiting for it.
        /// </summary>
        internal void DoActionOnCommandInterface(FipHandle handle, Action<FipCommandInterfaceBase> action)
        {
            var interf = GetInterface(handle);
            if (interf == null) return;
            interf.Enqueue(() =>
            {
                action.Invoke(interf);
            });
        }

        /// <summary>
        /// Same as DoActionOnCommandInterface but goes through EnqueueWait; Capture and
        /// StartLiveVideo use this path.
        /// </summary>
        internal void DoActionOnCommandInterfaceAndWait(FipHandle handle, Action<FipCommandInterfaceBase> action)
        {
            var interf = GetInterface(handle);
            if (interf == null) return;
            interf.EnqueueWait(() =>
            {
                action.Invoke(interf);
            });
        }

        /// <summary>
        /// Runs synchronously. A missing interface yields default(TValue), so the CanChange checks
        /// report false and the image getters report null.
        /// </summary>
        internal TValue GetValueOnCommandInterface<TValue>(FipHandle handle, Func<FipCommandInterfaceBase, TValue> getValueFunc)
        {
            var commandInterface = GetInterface(handle);
            return commandInterface == null ? default : getValueFunc.Invoke(commandInterface);
        }
    }
}
