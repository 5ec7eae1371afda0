/*
 * Defines the shared command layer for a connected device and leaves device-specific I/O to
 * abstract *Internal hooks. Connect builds a worker thread and a FipHandleInternal, and the handle
 * then holds the shared state: connection status, controls, capabilities, sample and measure data.
 * Public methods check that state, update it, and either call a hook directly or queue work on the
 * thread. The control setters call each other so that auto-capture needs auto-focus, and
 * auto-focus needs auto-center. The generic subclass adds a sampling loop that is seeded after the
 * base control defaults.
 */
using Ralsanex.Fip.Api.FipKey;
using Ralsanex.Fip.Api.FipKey.Models;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.SignalProcessing;
using Ralsanex.Mvvm;
using System;
using System.Linq;

namespace Ralsanex.Fip.Api.Fip
{
    /// <summary>
    /// Public methods check preconditions on Handle and keep its flags in step, while subclasses do
    /// the device work through the protected abstract members.
    /// </summary>
    internal abstract class FipCommandInterfaceBase : IDisposable
    {
        #region Fields

        public static readonly Version MinimumHardwareVersionForFipMfready = new Version(1, 1, 0, 0);

        protected const int LiveVideoPeriod = 125;    // 125 ms = 8 fps
        /// <summary>
        /// LiveVideoThrottling returns the literal 0 for the same unthrottled case.
        /// </summary>
        protected const int LiveVideoNotThrottled = 0;
        protected const int LiveVideoThrottleMF = 1000;  // 1000 ms = 1 fps
        protected const int LiveVideoThrottle = 250;     // 250 ms = 4 fps

        /// <summary>
        /// Makes a second Dispose call a no-op.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// -1 means the maximum has not been read yet. SetBrightnessPrivate fetches it once from
        /// the descriptor and reuses it afterwards.
        /// </summary>
        private int _maxBrightnessSupportedByFirmware = -1;
        /// <summary>
        /// Makes the check-then-set on Handle.SamplingRunning atomic between StartSampling and
        /// StopSampling.
        /// </summary>
        private object _syncLock = new object();

        #endregion Fields

        #region Properties

        protected IFipThread FipThread { get; private set; }
        /// <summary>
        /// null means nothing has been sent yet, so the first CheckPolarityEnabled call on a
        /// compatible device always pushes a value.
        /// </summary>
        protected bool? PolarityContinuityAnalysisEnabled { get; private set; }
        protected bool? ARCoatingAnalysisEnabled { get; private set; }

        protected ConnectParameters ConnectParameters { get; private set; }

        /// <summary>
        /// Stays null until Connect assigns it, so calling most members before Connect throws
        /// NullReferenceException.
        /// </summary>
        internal FipHandleInternal Handle { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Disposing runs Disconnect once, and later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                Disconnect();
            }

            _disposed = true;
        }

        public void Connect(ConnectParameters connectParameters)
        {
            // Runs outside the try, so a failure here reaches the caller and neither status is set
            // to ConnectionError.
            FipThread = CreateFipThread(connectParameters.Descriptor.SerialNumber);

            try
            {
                ConnectParameters = connectParameters;
                Handle = new FipHandleInternal(connectParameters.Descriptor);
                // Handle reports Connecting while ConnectInternal runs, then takes the status it
                // returns.
                Handle.ConnectionStatus = FipConnectionStatus.Connecting;
                Handle.ConnectionStatus = ConnectInternal();

                Log.LogInfo(this, $"Connection status: {Handle.ConnectionStatus}");

                if (Handle.ConnectionStatus == FipConnectionStatus.Connected)
                {
                    // Order matters: GetOptions reads Handle.Compatibility.OptionsSupport, so
                    // compatibility must be updated before capabilities are derived from the
                    // options, and controls are initialised last.
                    UpdateCompatibilityStatus(Handle.Compatibility);
                    Handle.UpdateCapabilities(GetOptions());

                    InitializeControls();
                }
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);

                // Only the error path copies the status back onto connectParameters.
                connectParameters.ConnectionStatus = Handle.ConnectionStatus = FipConnectionStatus.ConnectionError;
            }
        }

        private IFipThread CreateFipThread(string serialNumber)
        {
            return new FipThread(serialNumber);
        }

        /// <summary>
        /// Applies default control values, then clears Changed so these defaults are not reported
        /// as a change.
        /// </summary>
        protected virtual void InitializeControls()
        {
            var controls = Handle.Controls;

            controls.AutoBrightness = true;
            controls.Brightness     = 50;

            controls.Magnification  = Magnification.x120;
            controls.Connector      = ConnectorType.FO;
            controls.Tip            = Tip.Unknown;
            controls.CladdingSize   = 125;

            controls.AutoCenter     = false;
            controls.AutoFocus      = false;
            controls.AutoCapture    = false;
            controls.AutoAnalysis   = false;

            controls.Changed = false;
        }

        public void Disconnect()
        {
            // Clearing FipThread makes repeat calls no-ops and makes the Enqueue helpers skip
            // their work silently.
            if (FipThread != null)
            {
                // Waits for the disconnect to finish on the worker thread before that thread is
                // disposed.
                FipThread.EnqueueWait(() =>
                {
                    Disconnect(false);
                });

                FipThread.Dispose();
                FipThread = null;
            }
        }

        /// <summary>
        /// Logs exceptions instead of rethrowing them, so the thread disposal in Disconnect still
        /// runs.
        /// </summary>
        protected void Disconnect(bool firmwareUpdate)
        {
            try
            {
                DisconnectInternal(firmwareUpdate);
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
            }
        }

        /// <summary>
        /// Returns at once while UpdateFirmwareInternal fills the returned object on the worker
        /// thread. Throws if there is no FipThread.
        /// </summary>
        public FipFirmwareUpdate UpdateFirmware()
        {
            var firmwareUpdate = new FipFirmwareUpdate();

            FipThread.Enqueue(() =>
            {
                UpdateFirmwareInternal(firmwareUpdate);
            });

            return firmwareUpdate;
        }

        /// <summary>
        /// Seeds the command from the current magnification and focus, then stops sampling and
        /// marks the state Capturing before running the capture. The returned state is whatever
        /// CaptureInternal or the abort mapping left in MeasureInfo.
        /// </summary>
        public CaptureState Capture(CaptureParameters captureParameters)
        {
            var captureCommand = new CaptureCommandValue(
                captureParameters,
                Handle.MeasureInfo,
                Handle.Descriptor.AnalysisProvider
            );
            captureCommand.InitializeCapture(Handle.Controls.Magnification, Handle.Sample.Focus, Handle.Sample.FocusQuality);

            if (captureParameters.FlashProbeLed)
            {
                SetLed(FipLedState.On, FipLedColor.Blue);
            }
            // The capture runs with sampling stopped. The finally block restarts it, and that
            // restart throws if the connection is no longer Connected.
            StopSampling();

            captureCommand.MeasureInfo.CaptureState = CaptureState.Capturing;

            try
            {
                CaptureInternal(captureCommand);

                // The LED goes to blinking only when CaptureInternal returns without throwing.
                if (captureParameters.FlashProbeLed)
                {
                    SetLed(FipLedState.Blinking, FipLedColor.Blue);
                }
            }
            catch (Exception ex)
            {
                // Only the two in-progress states become aborts. A state that CaptureInternal
                // already moved on is returned unchanged.
                switch (captureCommand.MeasureInfo.CaptureState)
                {
                    case CaptureState.Capturing:
                        captureCommand.MeasureInfo.CaptureState = CaptureState.CaptureAbort;
                        break;

                    case CaptureState.PolarityContinuityCapturing:
                        captureCommand.MeasureInfo.CaptureState = CaptureState.PolarityContinuityCaptureAbort;
                        break;
                }

                Log.LogException(this, ex);
            }
            finally
            {
                StartSampling();
            }

            return captureCommand.MeasureInfo.CaptureState;
        }

        /// <summary>
        /// Throws unless Connected and does nothing if video is already running. The running flag
        /// is set only when the hook reports success.
        /// </summary>
        public void StartLiveVideo()
        {
            if (Handle.ConnectionStatus != FipConnectionStatus.Connected)
            {
                throw new Exception("Invalid connection status: " + Handle.ConnectionStatus.ToString());
            }

            if (Handle.LiveVideoRunning)
                return;

            if (StartLiveVideoInternal())
            {
                Handle.LiveVideoRunning = true;
            }
        }

        public void StopLiveVideo()
        {
            if (!Handle.LiveVideoRunning)
                return;

            // After the hook, the running flag and the per-session sample flags are cleared, so a
            // stale button press or autofocus state does not carry over.
            StopLiveVideoInternal();

            Handle.LiveVideoRunning = false;

            Handle.Sample.CaptureButtonPressed = false;
            Handle.Sample.AutoFocusInProgress = false;
        }

        /// <summary>
        /// Delay between live frames in ms. During autofocus or either capture state it is 250 for
        /// single-capture connectors and 1000 for three-capture ones, otherwise 0. For example,
        /// capturing on a three-capture connector gives 1000 ms, which is 1 fps.
        /// </summary>
        protected int LiveVideoThrottling
        {
            get
            {
                if (Handle.Sample.AutoFocusInProgress || 
                    this.Handle.MeasureInfo.CaptureState == CaptureState.Capturing || 
                    this.Handle.MeasureInfo.CaptureState == CaptureState.PolarityContinuityCapturing)
                {
                    if (!Handle.Connector.IsThreeCapture())
                    {
                        return FipCommandInterfaceBase.LiveVideoThrottle;
                    }

                    return FipCommandInterfaceBase.LiveVideoThrottleMF;
                }

                return 0;
            }
        }

        /// <summary>
        /// Throws unless Connected and is idempotent. The flag is set only after
        /// StartSamplingInternal returns, so a throwing hook leaves it false.
        /// </summary>
        public void StartSampling()
        {
            lock (_syncLock)
            {
                if (Handle.ConnectionStatus != FipConnectionStatus.Connected)
                {
                    throw new Exception("Invalid connection status: " + Handle.ConnectionStatus.ToString());
                }

                if (Handle.SamplingRunning)
                    return;

                StartSamplingInternal();

                Handle.SamplingRunning = true;
            }
        }

        /// <summary>
        /// Unlike StartSampling, this does not check the connection status.
        /// </summary>
        public void StopSampling()
        {
            lock (_syncLock)
            {
                if (!Handle.SamplingRunning)
                    return;

                StopSamplingInternal();

                Handle.SamplingRunning = false;
            }
        }

        /// <summary>
        /// Chooses the setup by the test's connector type.
        /// </summary>
        public virtual void SetTestConfig(ITestConfig testConfig, TestParameters testParameters)
        {
            if (testConfig.Connector.IsThreeCapture())
            {
                SetupMfThreeCaptureConnector(testParameters);
            }
            else
            {
                SetupSfConnector(testConfig.Connector, testParameters);
            }
        }

        /// <summary>
        /// Contacts the device only when it supports the feature and the wanted value differs from
        /// the last one sent. For example, the first call with false sends false because the cache
        /// is null, and later calls with false return early.
        /// </summary>
        protected void CheckPolarityEnabled(ITestConfig testConfig)
        {
            if (Handle.Compatibility.PolarityContinuity)
            {
                bool polarityContinuityEnabled = testConfig.HavePolarityOrContinuityAnalysis();
                if (PolarityContinuityAnalysisEnabled.HasValue && PolarityContinuityAnalysisEnabled.Value == polarityContinuityEnabled)
                    return;

                PolarityContinuityAnalysisEnabled = polarityContinuityEnabled;
                SetPolarityContinuityEnabled(polarityContinuityEnabled);
            }
        }

        /// <summary>
        /// Same caching rule as CheckPolarityEnabled, keyed on ARCoatingAnalysisEnabled.
        /// </summary>
        protected void CheckARCoatingEnabled(ITestConfig testConfig)
        {
            if (Handle.Compatibility.ARCoated)
            {
                bool arCoatingEnabled = testConfig.HaveARCoatingAnalysis();
                if (ARCoatingAnalysisEnabled.HasValue && ARCoatingAnalysisEnabled.Value == arCoatingEnabled)
                    return;

                ARCoatingAnalysisEnabled = arCoatingEnabled;
                SetARCoatingEnabled(arCoatingEnabled);
            }
        }

        public bool CanChangeAutoCenter()
        {
            return Handle.Capability.SupportAutoCenter;
        }

        public bool CanChangeAutoFocus()
        {
            return Handle.Capability.SupportAutoFocus;
        }

        public bool CanChangeAutoCapture()
        {
            return Handle.Capability.SupportAutoCapture;
        }

        public bool CanChangeAutoAnalysis()
        {
            return Handle.Capability.SupportAutoAnalysis;
        }

        /// <summary>
        /// Always true, so SetMagnificationPrivate never returns early.
        /// </summary>
        public bool CanChangeMagnification()
        {
            return true;
        }

        public bool CanChangeBrightness()
        {
            return Handle.Descriptor.IsBrightnessSupported();
        }

        public void SetAutoCenter(bool autoCenterEnabled)
        {
            Handle.Controls.Change(() =>
            {
                SetAutoCenterPrivate(autoCenterEnabled);
            });
        }

        /// <summary>
        /// Turning auto-center off also turns auto-focus off, and that in turn turns auto-capture
        /// off. Turning it on forces x120 unless the handle's connector is three-capture. The
        /// recursion ends because enabling auto-center calls no other setter.
        /// </summary>
        private void SetAutoCenterPrivate(bool autoCenterEnabled)
        {
            if (!CanChangeAutoCenter())
                return;

            if (!autoCenterEnabled)
            {
                SetAutoFocusPrivate(false);
            }
            else if (!this.Handle.Connector.IsThreeCapture())
            {
                SetMagnificationPrivate(Magnification.x120);
            }

            Handle.Controls.AutoCenter = autoCenterEnabled;
        }

        public void SetAutoFocus(bool autoFocusEnabled)
        {
            Handle.Controls.Change(() =>
            {
                SetAutoFocusPrivate(autoFocusEnabled);
            });
        }

        /// <summary>
        /// Enabling auto-focus first enables auto-center, and disabling it first disables
        /// auto-capture, which keeps the dependency chain intact in both directions.
        /// </summary>
        private void SetAutoFocusPrivate(bool autoFocusEnabled)
        {
            if (!CanChangeAutoFocus())
                return;

            if (autoFocusEnabled)
            {
                SetAutoCenterPrivate(true);
            }
            else
            {
                SetAutoCapturePrivate(false);
            }

            Handle.Controls.AutoFocus = autoFocusEnabled;
        }

        public void SetAutoCapture(bool autoCaptureEnabled)
        {
            Handle.Controls.Change(() =>
            {
                SetAutoCapturePrivate(autoCaptureEnabled);
            });
        }

        /// <summary>
        /// Enabling auto-capture restarts autofocus if it is already on, otherwise it enables it
        /// and, through that, auto-center. Disabling auto-capture leaves focus untouched.
        /// </summary>
        private void SetAutoCapturePrivate(bool autoCaptureEnabled)
        {
            if (!CanChangeAutoCapture())
                return;

            if (autoCaptureEnabled)
            {
                if (Handle.Controls.AutoFocus)
                {
                    ResetAutoFocus();
                }
                else
                {
                    SetAutoFocusPrivate(true);
                }
            }

            Handle.Controls.AutoCapture = autoCaptureEnabled;
        }

        public void SetAutoAnalysis(bool autoAnalysisEnabled)
        {
            SetAutoAnalysisPrivate(autoAnalysisEnabled);
        }

        /// <summary>
        /// Runs directly rather than inside Controls.Change. When analysis is unsupported the value
        /// is forced to false. When it is supported but cannot be changed, the current value is
        /// kept.
        /// </summary>
        private void SetAutoAnalysisPrivate(bool autoAnalysisEnabled)
        {
            bool supportAnalysis = Handle.Capability.SupportAnalysis;
            if (!supportAnalysis)
            {
                autoAnalysisEnabled = supportAnalysis;
            }
            else if (!CanChangeAutoAnalysis())
            {
                return;
            }

            Handle.Controls.AutoAnalysis = autoAnalysisEnabled;
        }

        public void SetMagnification(Magnification magnification)
        {          
            SetMagnificationPrivate(magnification);
        }

        private void SetMagnificationPrivate(Magnification magnification)
        {
            if (!CanChangeMagnification())
                return;

            Handle.Controls.Magnification = magnification;
        }

        public void SetAutoBrightness(bool autoBrightnessEnabled)
        {
            Handle.Controls.Change(() =>
            {
                SetAutoBrightnessPrivate(autoBrightnessEnabled);
            });
        }

        /// <summary>
        /// Enabling auto brightness resets brightness to 50, and SetBrightnessPrivate(50) leaves
        /// auto mode on because 50 does not trigger the switch-off.
        /// </summary>
        private void SetAutoBrightnessPrivate(bool autoBrightnessEnabled)
        {
            if (!CanChangeBrightness())
                return;

            Handle.Controls.AutoBrightness = autoBrightnessEnabled;
            if (autoBrightnessEnabled)
            {
                SetBrightnessPrivate(50);
            }
        }

        public void SetBrightness(int brightness)
        {
            Handle.Controls.Change(() =>
            {
                SetBrightnessPrivate(brightness);
            });
        }

        /// <summary>
        /// Skipped when auto-focus is off or a focus pass is already running.
        /// </summary>
        public void ResetAutoFocus()
        {
            if (!Handle.Controls.AutoFocus)
                return;

            if (Handle.Sample.AutoFocusInProgress)
                return;

            ResetAutoFocusInternal();
        }

        /// <summary>
        /// Clamps the value to the range from 0 to the cached firmware maximum. For example, if the
        /// firmware reports 80, a request of 120 becomes 80 and -5 becomes 0. Any result other than
        /// 50 turns auto brightness off.
        /// </summary>
        private void SetBrightnessPrivate(int brightness)
        {
            if (!CanChangeBrightness())
                return;

            if (_maxBrightnessSupportedByFirmware < 0)
            {
                _maxBrightnessSupportedByFirmware = Handle.Descriptor.GetMaxBrightnessSupportedByFirmware();
            }
            brightness = Math.Max(brightness, 0);
            brightness = Math.Min(brightness, _maxBrightnessSupportedByFirmware);

            if (brightness != 50)
            {
                SetAutoBrightnessPrivate(false);
            }

            Handle.Controls.Brightness = brightness;
        }

        /// <summary>
        /// Casts the raw uint from the hook to the flags enum, or returns None without asking the
        /// device when options are unsupported.
        /// </summary>
        public FipOptions GetOptions()
        {
            if (Handle.Compatibility.OptionsSupport)
            {
                return (FipOptions)GetOptionsInternal();
            }
            else
            {
                return FipOptions.None;
            }
        }

        /// <summary>
        /// Compares the device's current options with the key found for this serial number. Only
        /// the key's first operation counts: its Name is parsed case-insensitively, and an
        /// Operation of "remove" in any case maps to None. The new value is written and
        /// capabilities are refreshed only when it differs, which yields Success; every other path
        /// yields NoOperation.
        /// </summary>
        internal FipOptionsOperationResult ProcessOptions()
        {
            var result = FipOptionsOperationResult.NoOperation;
            if (Handle.Compatibility.OptionsSupport)
            {
                FipOptions currentOptions = (FipOptions)GetOptionsInternal();
                CMaxFipKey key = CmaxApi.Ioc.Get<FipKeyImporter>().FindKey(Handle.Descriptor.SerialNumber);
                if (key != null && Enum.TryParse(key.Operations[0].Name, true, out FipOptions keyOption))
                {
                    keyOption = key.Operations[0].Operation.ToLower().Equals("remove") ? FipOptions.None : keyOption;
                    if (keyOption != currentOptions)
                    {
                        currentOptions = keyOption;
                        SetOptionInternal((uint)currentOptions);
                        result = FipOptionsOperationResult.Success;
                        Handle.UpdateCapabilities(currentOptions);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Does nothing when there is no thread, that is, before Connect or after Disconnect.
        /// </summary>
        public void Enqueue(Action action)
        {
            if (FipThread != null)
                FipThread.Enqueue(action);
        }

        public void EnqueueWait(Action action)
        {
            if (FipThread != null)
                FipThread.EnqueueWait(action);
        }

        /// <summary>
        /// Returns default(TValue) when there is no thread.
        /// </summary>
        public TValue EnqueueWait<TValue>(Func<TValue> func)
        {
            if (FipThread != null)
                return FipThread.EnqueueWait(func);
            else
                return default(TValue);
        }

        /// <summary>
        /// Reached only for connectors that are not three-capture, so the brightness branch always
        /// runs here. Saved connector values win over the test parameters and are cleared at the
        /// end, so each applies only once.
        /// </summary>
        private void SetupSfConnector(ConnectorType connector, TestParameters testParameters)
        {
            if (connector == ConnectorType.SM_APC)
            {
                // SM_APC always ends up with auto-capture off.
                SetAutoCapture(false);
            }

            if (!connector.IsThreeCapture())
            {
                SetBrightness(testParameters.Brightness);
            }

            if (Handle.ConnectorInfo.SavedMagnification.HasValue)
            {
                SetMagnification(Handle.ConnectorInfo.SavedMagnification.Value);
            }
            else
            {
                SetMagnification(Magnification.x120);
            }

            // If auto-focus was off, enabling auto-capture also enables auto-center, which can
            // replace the magnification set above with x120.
            if (connector != ConnectorType.SM_APC &&
                 (testParameters.AutoCaptureSf ||
                  Handle.ConnectorInfo.SavedAutoCapture.HasValue &&
                  Handle.ConnectorInfo.SavedAutoCapture.Value)
            )
            {
                 SetAutoCapture(true);
            }
            else
            {
                 SetAutoCapture(false);

                if (testParameters.AutoFocus)
                {
                    // When auto-focus is already on and the connector asks for a reset, autofocus
                    // is restarted instead of being set again.
                    if (Handle.Controls.AutoFocus && Handle.ConnectorInfo.ResetAutoFocus)
                    {
                        ResetAutoFocus();
                    }
                    else
                    {
                        SetAutoFocus(true);
                    }
                }
                else
                {
                    SetAutoFocus(false);
                    SetAutoCenter(testParameters.AutoCenterSf);
                }
            }

            Handle.ConnectorInfo.ResetSavedValues();
        }

        /// <summary>
        /// Three-capture setup: auto-capture off, x30_to_x50 magnification, and auto-focus per the
        /// test. Auto-center is left as it is, and saved connector values are not cleared.
        /// </summary>
        private void SetupMfThreeCaptureConnector(TestParameters testParameters)
        {
            SetAutoCapture(false);
            SetMagnification(Magnification.x30_to_x50);

            if (testParameters.AutoFocus)
            {
                if (Handle.Controls.AutoFocus && Handle.ConnectorInfo.ResetAutoFocus)
                {
                    ResetAutoFocus();
                }
                else
                {
                    SetAutoFocus(true);
                }
            }
            else
            {
                SetAutoFocus(false);
            }
        }

        /// <summary>
        /// Returns the status that Connect stores on the handle. Only Connected leads on to
        /// capability setup.
        /// </summary>
        protected abstract FipConnectionStatus ConnectInternal();
        protected abstract void UpdateCompatibilityStatus(FipCompatibility compatibility);

        public abstract void CancelConnection();

        /// <summary>
        /// The flag is false on a normal Disconnect.
        /// </summary>
        protected abstract void DisconnectInternal(bool firmwareUpdate);
        protected abstract void UpdateFirmwareInternal(FipFirmwareUpdate firmwareUpdate);
        protected abstract void CaptureInternal(CaptureCommandValue captureParameters);
        protected abstract bool StartLiveVideoInternal();
        protected abstract void StopLiveVideoInternal();
        protected abstract void StartSamplingInternal();
        protected abstract void StopSamplingInternal();
        protected abstract void ResetAutoFocusInternal();
        protected abstract void SetPolarityContinuityEnabled(bool enable);
        /// <summary>
        /// Returns the raw options bits that GetOptions and ProcessOptions cast to FipOptions.
        /// </summary>
        protected internal abstract uint GetOptionsInternal();
        internal protected abstract void SetOptionInternal(uint fipOptions);
        protected abstract void SetARCoatingEnabled(bool enable);
        public abstract ICmaxDrawable GetImage();
        public abstract IRefreshableReference GetLiveImage();
        public abstract ICmaxDrawable GetPolarityContinuityImage();

        public abstract void SetLed(FipLedState state, FipLedColor color);
        public abstract void SetPowerSaveMode(bool powerSaveMode);

        public abstract void ResetCaptureButton();

        public abstract void SetAutonomous(AutonomousParameters autonomousParameters);
        public abstract void SetMfOverlay(bool display);

        #endregion Methods
    }

    /// <summary>
    /// Binds a sampling loop type. The subclass must assign SamplingLoop before Connect reaches
    /// InitializeControls, otherwise that call throws.
    /// </summary>
    internal abstract class FipCommandInterfaceBase<TSamplingLoop> : FipCommandInterfaceBase where TSamplingLoop : SamplingLoop
    {
        #region Properties

        protected TSamplingLoop SamplingLoop { get; set; }

        #endregion Properties

        #region Methods

        protected override void InitializeControls()
        {
            base.InitializeControls();

            // Runs after the base defaults, so the loop starts from the initialised control
            // values.
            SamplingLoop.ApplyInitialValues();
        }

        #endregion Methods
    }
}
