/*
 * Drives a Wi-Fi connected probe by sending commands through one shared ICommandProcessor.
 * ConnectInternal joins the probe's network if needed, connects the descriptor with up to five
 * attempts, and on success creates and starts a SamplingLoopWiFi. Sampling and live video run as
 * repeating commands on that loop, and every use of the loop is serialized through
 * _samplingLoopLock. Captures, options, LEDs and test parameters are sent as one-off commands.
 * DisconnectInternal stops the loop first, then disconnects the probe, and leaves the network link
 * up if it already existed before connecting.
 */
using System;
using Ralsanex.Fip.Api.Analyzer;
using Ralsanex.Fip.Api.Fip.Probe;
using Ralsanex.Fip.Api.Fip.WiFi;
using Ralsanex.Fip.Api.Fip.WiFi.Tcp;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.WiFi.Probe.Mpo;
using Ninject;

namespace Ralsanex.Fip.Api.Fip
{
    internal class FipCommandInterfaceWiFi : FipCommandInterfaceBase<SamplingLoopWiFi>
    {
        #region Fields 

        private FipDescriptorWiFiBase _descriptor;
        private INetworkConnector _networkConnector;
        private readonly ICommandProcessor _commandProcessor;
        /// <summary>
        /// Guards creation, stopping and every access of SamplingLoop, so a command cannot reach a
        /// loop that is being stopped.
        /// </summary>
        private readonly object _samplingLoopLock;
        private ApiSampleCommandValue _sampleCommandValue;
        private ApiLiveVideoCommandValue _liveVideoCommandValue;
        private bool _disposed;
        /// <summary>
        /// Set by CancelConnection from another thread and polled between the steps of
        /// ConnectInternal; it is also read by DisconnectInternal to choose the final status.
        /// </summary>
        private volatile bool _connectionCancelled;
        private readonly object _connectionLock;
        private readonly AnalyzerFactory _analyzerFactory;
        /// <summary>
        /// The key and a clone of the last test config sent to the probe, so SetTestConfig resends
        /// parameters only when they change.
        /// </summary>
        private string _lastTestConfigKey;
        private ITestConfig _previousTestConfig;
        /// <summary>
        /// Records whether the network link was already up before connecting, so DisconnectInternal
        /// leaves such a link up.
        /// </summary>
        private bool _preConnected;
        /// <summary>
        /// Counts background transfer requests; it is changed only while holding the lock on the
        /// descriptor.
        /// </summary>
        private int _backgroundTransfers;

        #endregion

        #region Constructors

        public FipCommandInterfaceWiFi(ICommandProcessor commandProcessor, AnalyzerFactory analyzerFactory)
        {
            _commandProcessor = commandProcessor;
            _analyzerFactory = analyzerFactory;
            _samplingLoopLock = new object();
            _connectionLock = new object();
            // This handler is removed again in Dispose.
            _commandProcessor.InError += OnCommandProcessorInError;
        }
        #endregion

        #region Connection management

        protected override FipConnectionStatus ConnectInternal()
        {
            lock (_connectionLock)
            {
                // Clears any cancellation left over from a previous connect so it cannot abort
                // this one.
                _connectionCancelled = false;
            }

            _descriptor = ConnectParameters.Descriptor as FipDescriptorWiFiBase;
            _networkConnector = _descriptor.NetworkConnector;

            var status = FipConnectionStatus.Failed;

            _preConnected = _descriptor.IsConnected();

            // The condition tests attempt before incrementing it, so the body runs at most five
            // times (attempt values 0 to 4).
            for (int attempt = 0; attempt++ < 5; )
            {
                status = FipConnectionStatus.Failed;
                if (CheckIfConnectionCancelled())
                {
                    return FipConnectionStatus.Cancelled;
                }

                // The network is joined only when the link is down; a failed join syncs with the
                // UI thread and retries without calling the descriptor.
                if (!_descriptor.IsConnected())
                {
                    bool connectAttempted = _networkConnector.Connect(_descriptor);
                    if (CheckIfConnectionCancelled())
                    {
                        return FipConnectionStatus.Cancelled;
                    }
                    if (!connectAttempted)
                    {
                        _networkConnector.SynchronizeWithUiThread();
                        continue;
                    }
                }

                if (CheckIfConnectionCancelled())
                {
                    return FipConnectionStatus.Cancelled;
                }
                status = _descriptor.Connect(ConnectParameters, _commandProcessor);
                ConnectParameters.ConnectionStatus = status;

                bool isExpectedFailure = false;

                // NotSupported, ChinaLock and Connected end the retry loop; any other status, such
                // as Failed, leads to another attempt after a UI sync.
                switch (status)
                {
                    case FipConnectionStatus.NotSupported:
                    case FipConnectionStatus.ChinaLock:
                        isExpectedFailure = true;
                        break;
                    case FipConnectionStatus.Connected:
                        isExpectedFailure = true;
                        break;
                }

                if (isExpectedFailure)
                {
                    break;
                }

                _networkConnector.SynchronizeWithUiThread();
            }

            // A cancellation wins even over a successful connect; the probe is then disconnected
            // so no session stays open.
            if (CheckIfConnectionCancelled())
            {
                if (status == FipConnectionStatus.Connected)
                {
                    Disconnect();
                }
                return FipConnectionStatus.Cancelled;
            }

            if (status == FipConnectionStatus.Connected)
            {
                // The command values are created before the loop starts, because the sampling and
                // live video methods hand them to the loop.
                _sampleCommandValue = new ApiSampleCommandValue(Handle);
                _liveVideoCommandValue = new ApiLiveVideoCommandValue();

                lock (_samplingLoopLock)
                {
                    SamplingLoop = new SamplingLoopWiFi(_commandProcessor, FipThread, Handle);
                    SamplingLoop.Start();
                }

                return FipConnectionStatus.Connected;
            }
            return status;
        }

        #region Connection cancellation
        private bool CheckIfConnectionCancelled()
        {
            lock (_connectionLock)
            {
                return _connectionCancelled;
            }
        }

        public override void CancelConnection()
        {
            lock (_connectionLock)
            {
                if (_descriptor != null)
                {
                    _connectionCancelled = true;
                    _networkConnector.CancelConnection(_descriptor);
                }
            }
        }
        #endregion  

        /// <summary>
        /// MfReady depends on the hardware version, and polarity continuity needs both MfReady and
        /// a new enough firmware, so an old board reports no polarity whatever its firmware.
        /// </summary>
        protected override void UpdateCompatibilityStatus(FipCompatibility compatibility)
        {
            compatibility.Status = _descriptor.CompatibilityStatus;
            compatibility.MfReady = _descriptor.HardwareVersion.CompareTo(MinimumHardwareVersionForFipMfready) >= 0; ;
            compatibility.PolarityContinuity = compatibility.MfReady && _descriptor.FirmwareVersion.CompareTo(WiFiFirmwareValidatorBase.MinimumFirmwareVersionForPolarity) >= 0;
            compatibility.ARCoated = _descriptor.FirmwareVersion.CompareTo(WiFiFirmwareValidatorBase.MinimumFirmwareVersionForARCoated) >= 0;
            compatibility.OptionsSupport = _descriptor.FirmwareVersion.CompareTo(WiFiFirmwareValidatorBase.MinimumFirmwareVersionForOptions) >= 0;
        }

        protected override void DisconnectInternal(bool firmwareUpdate)
        {
            // The loop is stopped first so that no repeating command races the Disconnect command.
            StopSamplingLoop();

            if (_descriptor != null)
            {
                if (Handle.ConnectionStatus == FipConnectionStatus.Connected)
                {
                    if (!firmwareUpdate)
                    {
                        // During a firmware update the status is left alone; otherwise it becomes
                        // Cancelled or Disconnected depending on how the connection ended.
                        Handle.ConnectionStatus = _connectionCancelled ? FipConnectionStatus.Cancelled : FipConnectionStatus.Disconnected;
                    }
                    _descriptor.Disconnect(_commandProcessor);
                }

                if (!_preConnected)
                {
                    _networkConnector.Disconnect(_descriptor, !firmwareUpdate);
                }

                // Clearing the descriptor turns a later CancelConnection into a no-op.
                _descriptor = null;
            }
        }
        #endregion

        #region Firmware update
        protected override void UpdateFirmwareInternal(FipFirmwareUpdate firmwareUpdate)
        {
            // The loop is paused rather than stopped, so no repeating commands interleave with the
            // firmware transfer; Disconnect(true) then keeps the connection status unchanged.
            SamplingLoopAction((loop) =>
            {
                loop.Pause();
            });
            ProcessCommand(CommandType.FirmwareUpdate, new FirmwareCommandValue(firmwareUpdate));
            Disconnect(true);
        }
        #endregion

        #region Controls handling

        private void SetAutoFocusPrivate(bool autoFocus)
        {
            ProcessCommand(CommandType.EnableAutoFocus, new AckCommandValue<bool>(autoFocus));
        }
        #endregion

        #region Live video

        protected override bool StartLiveVideoInternal()
        {
            // Power save mode is cleared in the controls before video starts.
            Handle.Controls.PowerSaveMode = false;

            // If GetImage already repeats, nothing is resent; with no loop the default true also
            // skips the LED and camera commands.
            if (SamplingLoopFunc((loop) => loop.RepeatingCommandExists(CommandType.GetImage), true))
            {
                return true;
            }

            ProcessCommand(CommandType.Led, LedCommandValue.FromStateAndColor((FipLedState)Led.On, (FipLedColor)Led.Off));
            ProcessCommand(CommandType.CameraOn, _commandProcessor.AckCommandValue);

            SamplingLoopAction((loop) =>
            {
                loop.AddRepeatingCommand(CommandType.GetImage, _liveVideoCommandValue);
            });
            return true;
        }

        protected override void StopLiveVideoInternal()
        {
            SamplingLoopAction((loop) =>
            {
                loop.RemoveRepeatingCommand(CommandType.GetImage);
            });
        }
        #endregion

        #region Sampling

        protected override void StartSamplingInternal()
        {
            SamplingLoopAction((loop) =>
            {
                loop.AddRepeatingCommand(CommandType.Sample, _sampleCommandValue);
            });
        }

        protected override void StopSamplingInternal()
        {
            SamplingLoopAction((loop) =>
            {
                loop.RemoveRepeatingCommand(CommandType.Sample);
            });
        }
        #endregion

        #region Auto focus

        protected override void ResetAutoFocusInternal()
        {
            ProcessCommand(CommandType.ResetAutoFocus, _commandProcessor.AckCommandValue);
        }
        #endregion

        protected internal override uint GetOptionsInternal()
        {
            // The command processor fills Value in place, and it is read once the call returns.
            var val = new OptionCommandValue();

            ProcessCommand(CommandType.GetOptions, val);

            return val.Value;
        }

        protected internal override void SetOptionInternal(uint fipOptions)
        {
            var val = new OptionCommandValue { Value = fipOptions };

            ProcessCommand(CommandType.SetOptions, val);
        }

        #region Sampling loop creation and deletion

        private void StopSamplingLoop()
        {
            lock (_samplingLoopLock)
            {
                if (SamplingLoop != null)
                {
                    SamplingLoop.Stop();
                    SamplingLoop = null;
                }
            }
        }
        #endregion

        #region Image handling

        public override Models.Tests.ICmaxDrawable GetImage()
        {
            // Null until a connect has succeeded, and again after Dispose.
            if (_liveVideoCommandValue == null)
            {
                return null;
            }
            return _liveVideoCommandValue.GetImage();
        }

        public override Models.Tests.IRefreshableReference GetLiveImage()
        {
            if (_liveVideoCommandValue == null)
            {
                return null;
            }
            return _liveVideoCommandValue.GetLiveImage();
        }

        public override Models.Tests.ICmaxDrawable GetPolarityContinuityImage()
        {
            var val = new ImageCommandValue();
            ProcessCommand(CommandType.GetPolarityContinuityImage, val);
            return val.Value;
        }
        #endregion Image handling


        #region Fip hardware control
        public override void SetLed(FipLedState state, FipLedColor color)
        {
            ProcessCommand(CommandType.Led, LedCommandValue.FromStateAndColor(state, color));
        }

        public override void SetPowerSaveMode(bool powerSaveMode)
        {
            Handle.Controls.PowerSaveMode = powerSaveMode;
            ProcessCommand(CommandType.SetManufacturingMode, new AckCommandValue<bool>(powerSaveMode));
        }

        public override void ResetCaptureButton()
        {
            ProcessCommand(CommandType.ResetCaptureButton, null);
        }

        public override void SetAutonomous(AutonomousParameters autonomousParameters)
        {
            ProcessCommand(CommandType.SetAutonomousParameters, new AutonomousCommandValue(autonomousParameters));
        }

        public override void SetMfOverlay(bool display)
        {
            ProcessCommand(CommandType.DisplayOverlay, new AckCommandValue<bool>(display));
        }
        #endregion Fip hardware control

        /// <summary>
        /// Merges overlapping requests for three-capture connectors: the first caller raises the
        /// count to 1 and runs the transfer, while later callers only increment and return.
        /// Example: a second request during a transfer raises the count to 2, the first transfer
        /// drops it to 1, and the loop then runs once more before reaching 0. Any exception is
        /// swallowed, so a failed transfer does not end the thread-pool thread.
        /// </summary>
        private void BackgroundTransferProc(object state)
        {
            try
            {
                var mpoCaptureProcessAction = CmaxApi.Current.Container.Get<MpoCaptureProcessAction>();
                if (Handle.TestConfig.Connector.IsThreeCapture())
                {
                    lock (_descriptor)
                    {
                        _backgroundTransfers++;
                        if (_backgroundTransfers > 1)
                            return;
                    }
                    do
                    {
                        try
                        {
                            mpoCaptureProcessAction.BackgroundTransfer(Handle.MeasureInfo);
                        }
                        finally
                        {
                            lock (_descriptor)
                            {
                                _backgroundTransfers--;
                            }
                        }

                    } while (_backgroundTransfers > 0);
                }
            }
            catch (Exception)
            {
            }
        }
        #region Capture

        /// <summary>
        /// Sampling is stopped so the capture command has the probe to itself, and it is restarted
        /// unless PauseVideo is set; a restart failure marks the capture as failed.
        /// </summary>
        protected override void CaptureInternal(CaptureCommandValue commandValue)
        {
            StopSampling();

            var command = AnalyzerFactory.GetCaptureCommandType(commandValue);
            ProcessCommand(command, commandValue);

            // A background transfer is queued only when the firmware supports the secondary
            // channel, the analysis is complete and the command was an MfReady or QDP result. It
            // runs on the thread pool so this method returns without waiting.
            if (_descriptor.SupportsSecondaryChannel && commandValue.MeasureInfo.CaptureState == CaptureState.AnalysisComplete)
            {
                if (command == CommandType.GetMfReadyResult || command == CommandType.GetQdpResult)
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(BackgroundTransferProc);
                }
            }

            if (!commandValue.Parameters.PauseVideo)
            {
                try
                {
                    StartSampling();
                }
                catch (Exception)
                {
                    Handle.MeasureInfo.CaptureState = CaptureState.CaptureFailed;
                }
            }
        }
        #endregion

        public override void SetTestConfig(ITestConfig testConfig, TestParameters testParameters)
        {
            base.SetTestConfig(testConfig, testParameters);

            // Parameters are resent when in-probe analysis sees a new config key, or when a config
            // was already sent and the analysis setup differs from it.
            if ((Handle.Descriptor.AnalysisInProbe && _lastTestConfigKey != testConfig.Key) ||
                (_previousTestConfig != null && !testConfig.IsSameAnalysisSetup(_previousTestConfig)))
            {
                _lastTestConfigKey = testConfig.Key;
                // A clone is kept so that later changes to the caller's object cannot affect the
                // next comparison.
                _previousTestConfig = testConfig.Clone();

                var bytes = testConfig.GetBytes();

                ProcessCommand(CommandType.SetTestParameters, new TestConfigCommandValue(bytes));
            }

            CheckPolarityEnabled(testConfig);
            CheckARCoatingEnabled(testConfig);
        }

        protected override void SetPolarityContinuityEnabled(bool enable)
        {
            ProcessCommand(CommandType.AnalysisInFipEnable, new AckCommandValue<bool>(enable));
        }

        #region Thread-safe methods

        private void SamplingLoopAction(Action<SamplingLoopWiFi> action)
        {
            lock (_samplingLoopLock)
            {
                if (SamplingLoop != null)
                {
                    action(SamplingLoop);
                }
            }
        }

        /// <summary>
        /// Runs func under the loop lock, or returns defaultValue when no loop exists.
        /// </summary>
        private T SamplingLoopFunc<T>(Func<SamplingLoopWiFi, T> func, T defaultValue)
        {
            lock (_samplingLoopLock)
            {
                if (SamplingLoop != null)
                {
                    return func(SamplingLoop);
                }
            }
            return defaultValue;
        }

        private void ProcessCommand(CommandType command, CommandValue value)
        {
            _commandProcessor.ProcessCommand(command, value);
        }
        #endregion

        /// <summary>
        /// Reports Disconnected to sample consumers when the processor fails; before the first
        /// connect there is no sample value and nothing is reported.
        /// </summary>
        private void OnCommandProcessorInError(object sender, EventArgs e)
        {
            if (_sampleCommandValue != null)
            {
                _sampleCommandValue.SampleUpdated(FipConnectionStatus.Disconnected);
            }
        }

        #region IDisposable
        /// <summary>
        /// The _disposed flag makes repeat calls return at once; the event and video resources are
        /// released only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                _commandProcessor.InError -= OnCommandProcessorInError;
                if (_liveVideoCommandValue != null)
                {
                    _liveVideoCommandValue.Dispose();
                    _liveVideoCommandValue = null;
                }
            }

            _disposed = true;
            base.Dispose(disposing);
        }
        #endregion

        #region AR Coating Methods
        protected override void SetARCoatingEnabled(bool enable)
        {
            ProcessCommand(CommandType.AnalysisARCoatingEnable, new AckCommandValue<bool>(enable));
        }
        #endregion
    }
}
