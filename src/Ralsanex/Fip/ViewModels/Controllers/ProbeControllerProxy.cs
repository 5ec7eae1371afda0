/*
 * Routes probe operations to a single connector-specific controller and orchestrates capture
 * around it. The controller is chosen from the selected test configuration and the connection
 * state. In-progress test changes from TestsBinder, configuration property changes and FIP handle
 * changes all lead to RefreshConnectorCompatibility. That method picks the controller type and
 * hands it the current test through ChangeProbeController. Capture subscribes to MeasureInfo
 * during the controller's capture, then reacts to the final CaptureState with messages,
 * disconnects, live-video restarts, completion and analytics. Calls made while no controller is
 * active are ignored or return defaults.
 */
namespace Ralsanex.Fip.ViewModels.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using Ralsanex.Fip.Extensions;
    using Ralsanex.Fip.Models;
    using Ralsanex.Fip.Models.Analytics;
    using Ralsanex.Fip.Models.Fip;
    using Ralsanex.Fip.Models.Measures;
    using Ralsanex.Fip.Models.Tests;
    using Ralsanex.Fip.Models.UserMessages;
    using Ralsanex.Fip.Models.UserPreferences;
    using Ralsanex.Fip.ViewModels.Commands;
    using Ralsanex.Fip.ViewModels.Models;
    using Ralsanex.Fip.ViewModels.Services;
    using Ralsanex.Fip.ViewModels.ViewModels;
    using Ralsanex.Fip.ViewModels.ViewModels.Capture;
    using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
    using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
    using Ralsanex.Mvvm;

    public class ProbeControllerProxy : NotifierObject, IProbeController
    {
        /// <summary>
        /// Display strings used as analytics metadata values in SendOnCaptureAnalyticsEvent.
        /// </summary>
        private const string Activated = "Activated";
        private const string Deactivated = "Deactivated";
        private const string KeyUp = "Key Up";
        private const string KeyDown = "Key Down";
        private const string SingleFiber = "Single fiber";
        private const string SingleFiberTrans = "Single fiber transceiver";
        private const string MultiFiber = "Multifiber";
        private const string MultiFiberTrans = "Multifiber transceiver";
        private const string SingleMode = "Singlemode";
        private const string SingleModeApc = "Singlemode APC";
        private const string MultiMode = "Multimode";

        private readonly ProbeControllerFactory _probeControllerFactory;
        private readonly SaveTestHelper _saveTestHelper;
        private readonly IAnalyticsTracker analyticsTracker;
        private readonly CreateDumpFileCommand _createDumpFileCommand;
        protected readonly UserPreferencesModel UserPreferences;
        protected readonly IConnectionService ConnectionService;
        protected readonly IMeasureInfo MeasureInfo;
        protected readonly IUserMessageHandler UserMessage;

        /// <summary>
        /// Null until a valid FIP handle and an in-progress test are both present. Every delegated
        /// call checks it for null first.
        /// </summary>
        private ProbeControllerBase _currentController;
        /// <summary>
        /// The configuration object whose PropertyChanged is subscribed. It is kept so the handler
        /// can be detached when the in-progress test changes.
        /// </summary>
        private TestConfigurationsBase _testConfigurations;
        protected readonly TestsBinder TestsBinder;

        public ProbeControllerProxy(ProbeControllerFactory probeControllerFactory,
            IAnalyticsTracker analyticsTracker,
            UserPreferencesModel userPreferences,
            IConnectionService connectionService,
            IMeasureInfo measureInfo,
            SaveTestHelper saveTestHelper,
            TestsBinder testsBinder,
            IUserMessageHandler userMessage,
            CreateDumpFileCommand createDumpFileCommand)
        {
            this._probeControllerFactory = probeControllerFactory;
            this._saveTestHelper = saveTestHelper;
            this._createDumpFileCommand = createDumpFileCommand;
            this.analyticsTracker = analyticsTracker;
            this.TestsBinder = testsBinder;
            UserPreferences = userPreferences;
            ConnectionService = connectionService;
            MeasureInfo = measureInfo;
            UserMessage = userMessage;

            // Registers RefreshInProgressTest to run on each change of the in-progress test.
            this.TestsBinder.Initialize(RefreshInProgressTest);

            // FIP handle changes re-run the controller selection, forcing parameters.
            this.ConnectionService.ConnectionInfo.PropertyChanged += this.ConnectionInfoOnPropertyChanged;
        }

        public ConnectorType Connector
        {
            // Falls back to SingleFiber when no controller is active.
            get { return this.GetCurrentConnectorValue(x => x.Connector, ConnectorType.SingleFiber); }
        }

        public FipDescriptor Descriptor
        {
            get { return this.GetCurrentConnectorValue(x => x.Descriptor, FipDescriptor.Invalid); }
        }

        /// <summary>
        /// Detaches the previous configuration handler first, so re-subscribing the same
        /// configuration does not add a second handler.
        /// </summary>
        private void RefreshInProgressTest(FipTest oldTest, FipTest newTest)
        {
            if (this._testConfigurations != null)
                this._testConfigurations.PropertyChanged -= this.TestConfigurationsOnPropertyChanged;

            if (!this.TestsBinder.TestsSubject.InProgressSelected)
            {
                // With no in-progress test selected, the current controller only refreshes its LED
                // and stays active, while the configuration reference is dropped.
                this.DoActionOnCurrentConnector(ctr => ctr.RefreshLed());
                this._testConfigurations = null;
                return;
            }

            this._testConfigurations = newTest.TestConfigurations;

            // Passes false here, whereas the handle and configuration handlers pass true.
            this.RefreshConnectorCompatibility(false);
            if (this._testConfigurations != null)
                this._testConfigurations.PropertyChanged += this.TestConfigurationsOnPropertyChanged;
        }

        private void TestConfigurationsOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TestConfigurationsBase.PropertySelectedTestConfig ||
                e.PropertyName == TestConfigurationsBase.PropertyMfCompatibility)
            {
                // Reacts only while live video runs. Otherwise the next StartLiveVideo refreshes
                // the controller anyway.
                if (this.GetCurrentConnectorValue(x => x.LiveVideoRunning, false))
                    this.RefreshConnectorCompatibility(true);
            }
        }

        private void ConnectionInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ConnectionInfoBase.PropertyFipHandle)
                this.RefreshConnectorCompatibility(true);
        }

        private void RefreshConnectorCompatibility(bool forceApplyParameters)
        {
            bool handleIsValid = this.ConnectionService.ConnectionInfo.FipHandleIsValid();
            if (!handleIsValid || !this.TestsBinder.TestsSubject.InProgressSelected)
            {
                // Example: with an invalid handle and a current connector of BasicMultiFiber,
                // nothing changes. With an invalid handle and SingleFiber, or with a valid handle
                // but no in-progress test, the controller is detached.
                if (handleIsValid || this.Connector != ConnectorType.BasicMultiFiber)
                    this.ChangeProbeController(null, false);
                return;
            }
            // After the guard, a valid handle and an in-progress test are known to exist.
            FipTest test = this.TestsBinder.CurrentTest;

            // Connector parameter must be set for validation to work and it's too early because Test start has not been completed.
            test.ValidateConnectorCompatibility();
            // Stays SingleFiber when no configuration is selected.
            ConnectorType connector = ConnectorType.SingleFiber;
            var testConfig = test.TestConfigurations.SelectedTestConfig;
            if (testConfig != null)
            {
                // Outside test-flow state, and for connectors other than MultiFiberTransceiver,
                // user preferences may substitute a valid connector for the configured one. Test
                // flows and MultiFiberTransceiver use the configured connector as is.
                if (!test.IsStateSet(FipTestState.TestFlow) && testConfig.Connector != ConnectorType.MultiFiberTransceiver)
                    connector = this.UserPreferences.GetValidConnector(testConfig.Connector);
                else
                    connector = testConfig.Connector;
            }

            // Each connector type maps to one controller type from the factory. Any other value
            // throws ArgumentOutOfRangeException.
            switch (connector)
            {
                case ConnectorType.SingleFiber:
                    SfProbeController sfProbeController = this._probeControllerFactory.GetProbeController<SfProbeController>();
                    this.ChangeProbeController(sfProbeController, forceApplyParameters);
                    break;
                case ConnectorType.SingleFibreTransceiver:
                    TransProbeController sfTransProbeController = this._probeControllerFactory.GetProbeController<TransProbeController>();
                    this.ChangeProbeController(sfTransProbeController, forceApplyParameters);
                    break;
                case ConnectorType.BasicMultiFiber:
                    MfScanKnobProbeController knobProbeController = this._probeControllerFactory.GetProbeController<MfScanKnobProbeController>();
                    this.ChangeProbeController(knobProbeController, forceApplyParameters);
                    break;
                case ConnectorType.ThreeStepsMultiFiber:
                    MfThreeStepsProbeController threeStepsProbeController = this._probeControllerFactory.GetProbeController<MfThreeStepsProbeController>();
                    this.ChangeProbeController(threeStepsProbeController, forceApplyParameters);
                    break;
                case ConnectorType.MultiFiberTransceiver:
                    MfThreeStepsTransProbeController threeStepsTransProbeController = this._probeControllerFactory.GetProbeController<MfThreeStepsTransProbeController>();
                    this.ChangeProbeController(threeStepsTransProbeController, forceApplyParameters);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns false when the FIP cannot enter live video mode, after stopping live video with
        /// power save on and sampling stopped.
        /// </summary>
        public virtual bool StartLiveVideo()
        {
            // Force Fip to sample mode.
            if (!this.ConnectionService.GoToLiveVideoMode())
            {
                this.StopLiveVideo(true, true);
                return false;
            }

            // Refresh connector compatibility regardless if at first start.
            this.RefreshConnectorCompatibility(!this.GetCurrentConnectorValue(x => x.LiveVideoRunning, false));

            // Returns false if the refresh left no controller selected.
            return this.GetCurrentConnectorValue(x => x.StartLiveVideo(), false);
        }

        protected virtual void StopLiveVideo(bool setPowerSave, bool stopSampling)
        {
            this.DoActionOnCurrentConnector(x => x.StopLiveVideo(setPowerSave, stopSampling));
        }

        protected void StartSampling()
        {
            this.DoActionOnCurrentConnector(x => x.StartSampling());
        }

        protected void StopSampling()
        {
            this.DoActionOnCurrentConnector(x => x.StopSampling());
        }

        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void Pause(bool pause)
        {
        }

        /// <summary>
        /// Switching detaches the old controller by giving it a null test. The active controller,
        /// new or unchanged, then receives the current test, so passing the same controller just
        /// re-applies the test. Passing null leaves no controller active.
        /// </summary>
        protected virtual void ChangeProbeController(ProbeControllerBase currentController, bool forceApplyParameters)
        {
            if (this._currentController != currentController)
            {
                if (this._currentController != null)
                    this._currentController.ChangeTest(null, false);

                this._currentController = currentController;
            }

            if (this._currentController != null)
                this._currentController.ChangeTest(this.TestsBinder.CurrentTest, forceApplyParameters);
        }

        private void DoActionOnCurrentConnector(Action<ProbeControllerBase> action)
        {
            if (this._currentController == null)
                return;

            action(this._currentController);
        }

        private T GetCurrentConnectorValue<T>(Func<ProbeControllerBase, T> getValueFunc, T defaultValue)
        {
            if (this._currentController == null)
                return defaultValue;

            return getValueFunc(this._currentController);
        }

        /// <summary>
        /// A capture-button press while an uncompleted message is shown is consumed. The message is
        /// dismissed if it has a dismiss answer, and capture is refused either way.
        /// </summary>
        public virtual bool CanCapture(FipSample sample)
        {
            if (sample == null)
                return false;

            if (sample.CaptureButtonPressed)
            {
                UserMessageDetail message = this.UserMessage.CurrentMessage;
                if (message != null && !message.Completed)
                {
                    if (message.DismissAnswer != MessageType.None)
                        this.UserMessage.Dismiss(message);
                    return false;
                }
            }
            if (sample.AutoFocusInProgress)
                return false;

            return this.GetCurrentConnectorValue(x => x.CanCapture(sample), false);
        }

        /// <summary>
        /// Returns the controller's completion result. Once a controller exists, CompleteTest runs
        /// on the current test whatever the final state is.
        /// </summary>
        public virtual bool Capture(bool fromProbeButton)
        {
            if (this._currentController == null)
                return false;

            // Tests binder must be taken since capture is in progress.
            this.TestsBinder.CurrentTest.SetInProgressTest();
            // Subscribed only for the duration of the synchronous controller capture, so
            // intermediate CaptureState changes reach RefreshCaptureStateChange.
            this.MeasureInfo.PropertyChanged += this.MeasureInfoOnPropertyChanged;
            bool completed = this._currentController.Capture(fromProbeButton);
            this.MeasureInfo.PropertyChanged -= this.MeasureInfoOnPropertyChanged;

            // Dispatches on the final state. States not listed here, such as Initial or
            // Processing, need no action at this point.
            switch (this.MeasureInfo.CaptureState)
            {
                case CaptureState.Complete:
                case CaptureState.CaptureComplete:
                    // Complete and CaptureComplete finish the capture only when the controller
                    // reported completion.
                    if (completed)
                        this.CaptureComplete(CaptureCompletionFlags.None);
                    break;
                case CaptureState.Timeout:
                    this.SendOnCaptureErrorAnalyticsEvent(CaptureState.Timeout);
                    // A timeout is treated as an irresponsive probe: it disconnects and shows
                    // E024.
                    this.ConnectionService.Disconnect(DisconnectReason.Irresponsive, UserMessageType.E024);
                    break;
                case CaptureState.DioError:
                    this.SendOnCaptureErrorAnalyticsEvent(CaptureState.DioError);
                    // Live video restarts after the user answers E001, whatever the answer.
                    this.UserMessage.SetMessage(UserMessageType.E001, answer => this.StartLiveVideo());
                    break;
                case CaptureState.DetectionError:
                    this.SendOnCaptureErrorAnalyticsEvent(CaptureState.DetectionError);
                    this.UserMessage.SetMessage(UserMessageType.DetectionError, this.OnDetectionErrorAnswer);
                    break;
                case CaptureState.TooSmallDefect:
                    this.SendOnCaptureErrorAnalyticsEvent(CaptureState.TooSmallDefect);
                    // The TooSmallDefect state restarts live video directly, with no message.
                    this.StartLiveVideo();
                    break;
                case CaptureState.StationaryActiveError:
                    this.UserMessage.SetMessage(UserMessageType.T002);
                    break;
                case CaptureState.MfImageItemPercentageError:
                    this.UserMessage.SetMessage(UserMessageType.M004);
                    break;
            }

            if (completed)
            {
                // Success analytics are sent only for a completed capture whose state is Complete
                // or CaptureComplete.
                if (this.MeasureInfo.CaptureState == CaptureState.Complete || this.MeasureInfo.CaptureState == CaptureState.CaptureComplete)
                    this.SendOnCaptureAnalyticsEvent();
            }

            this.TestsBinder.CurrentTest.CompleteTest(this.MeasureInfo.CaptureState);
            return completed;
        }

        /// <summary>
        /// Process user answer when a detection error occurs.
        /// </summary>
        /// <param name="answer">User answer to detection error.</param>
        private void OnDetectionErrorAnswer(MessageType answer)
        {
            // Runs off the UI thread. On ReportError, sampling is stopped around the dump file
            // creation. In every case a new measure then starts and live video restarts.
            TaskRunner.Current.RunNotOnUiThread(() =>
            {
                if (answer == MessageType.ReportError)
                {
                    this.StopSampling();
                    this._createDumpFileCommand.Execute(null);
                    this.StartSampling();
                }
                this.MeasureInfo.StartNewMeasure();
                this.StartLiveVideo();
            });
        }

        /// <summary>
        /// Explicit caller to complete a capture when doing test flow.
        /// The test flow works on the premise that no capture measure are made but only edits are made on the
        /// flow screens.
        /// If it is left to the fip, then it can really default to anything.
        /// This function is also used to force save capture when doing test flow.
        /// This will always be called when a measure is done by the fip.
        /// </summary>
        /// <param name="completionFlags"> Capturing completion flags </param>
        public void CaptureComplete(CaptureCompletionFlags completionFlags)
        {
            // Example: the flags Complete | ForceSave passed by the save-and-reset command give
            // forceSave true. With no flags, forceSave is true only for a TestFlowTest. A save
            // attempt is always requested.
            bool forceSave = (completionFlags & CaptureCompletionFlags.ForceSave) == CaptureCompletionFlags.ForceSave ||
                this.TestsBinder.CurrentTest is TestFlowTest;
            this.CaptureComplete(true, forceSave);
        }

        /// <summary>
        /// Returns early unless the tests subject reports the capture as complete for this measure
        /// info.
        /// </summary>
        protected virtual void CaptureComplete(bool trySave, bool forceSave)
        {
            var testsSubject = this.TestsBinder.TestsSubject;
            if (!testsSubject.IsCaptureComplete(this.MeasureInfo))
                return;

            // Only a MeasureInfoProxy carries WaitToDisconnect. Other implementations skip that
            // flag.
            MeasureInfoProxy measureInfo = this.MeasureInfo as MeasureInfoProxy;
            FipTest currentTest = null;
            try
            {
                bool fipLoaded = false;
                currentTest = testsSubject.MeasureTest;

                TestFlowTest testFlowTest = currentTest as TestFlowTest;
                bool testFlowMode = testFlowTest != null && testFlowTest.IsStateSet(FipTestState.TestFlowRedoFip);

                // SaveInProgress makes AskToSaveDirtyMeasureCommand wait. This flag and
                // WaitToDisconnect are both cleared in the finally block, including on the early
                // returns.
                if (forceSave && currentTest != null)
                    currentTest.SaveInProgress = true;

                if (measureInfo != null)
                    measureInfo.WaitToDisconnect = true;

                // For a test flow flagged for redo, this thread blocks until the user answers
                // TestFlowReplace. Only REDO continues. Any other answer rejects the redo and
                // re-applies the measure test.
                if (testFlowMode && testsSubject.CurrentModification is TestFlowTest)
                {
                    using (AutoResetEvent answerSetEvent = new AutoResetEvent(false))
                    {
                        this.UserMessage.SetMessage(UserMessageType.TestFlowReplace, answer =>
                        {
                            fipLoaded = (answer == MessageType.REDO);
                            answerSetEvent.Set();
                        });
                        answerSetEvent.WaitOne();
                    }

                    if (!fipLoaded)
                    {
                        testFlowTest.ConfirmRedo(false);
                        testsSubject.ChangeMeasureTest(currentTest, true);
                        return;
                    }
                }

                // CompleteCapture returns a disposable result. The redo is confirmed only when the
                // capture actually completed. An uncompleted capture skips saving.
                using (TestsSubject.CompleteCaptureInfo captureInfo = testsSubject.CompleteCapture(this.MeasureInfo))
                {
                    if (!captureInfo.Completed)
                        return;

                    if (testFlowMode)
                        testFlowTest.ConfirmRedo(true);
                }

                if (trySave)
                    this._saveTestHelper.TryAutoSave(forceSave);

                // A DioError state after completion still shows E001, here without an answer
                // callback.
                if (this.MeasureInfo.CaptureState == CaptureState.DioError)
                {
                    UserMessageDetail message = UserMessageDetail.CreateMessage(UserMessageType.E001);
                    this.UserMessage.SetMessage(message);
                }
            }
            finally
            {
                if (measureInfo != null)
                    measureInfo.WaitToDisconnect = false;

                if (forceSave && currentTest != null)
                    currentTest.SaveInProgress = false;
            }
        }

        private void MeasureInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MeasureInfoBase.PropertyCaptureState)
                this.RefreshCaptureStateChange();
        }

        protected void RefreshCaptureStateChange()
        {
            // The controller decides whether capture-state changes are handled. With no
            // controller, nothing happens.
            if (!this.GetCurrentConnectorValue(x => x.ChangeCaptureState(), false))
                return;

            switch (this.MeasureInfo.CaptureState)
            {
                // Only Initial and Processing map to hooks. Other states are ignored.
                case CaptureState.Initial:
                    this.CaptureInProgress();
                    break;
                case CaptureState.Processing:
                    this.AnalysisInProgress();
                    break;
            }
        }

        /// <summary>
        /// Empty hook, reached when the capture state becomes Initial during a capture.
        /// </summary>
        protected virtual void CaptureInProgress()
        {
        }

        /// <summary>
        /// Empty hook, reached when the capture state becomes Processing during a capture.
        /// </summary>
        protected virtual void AnalysisInProgress()
        {
        }

        /// <summary>
        /// Only send the analytics event if the measurement is not part of a 
        /// test flow.
        /// </summary>
        private void SendOnCaptureAnalyticsEvent()
        {
            if (this.TestsBinder.CurrentTest is TestFlowTest)
                return;
            FipTest fipTest = this.TestsBinder.CurrentTest;

            // Each key is added at most once. Connector and fiber types outside the listed cases
            // simply omit their key.
            IDictionary<string, string> eventMetadata = new Dictionary<string, string>();

            eventMetadata.Add("FIP Model", fipTest.Measure.Identification.ProbeModel);

            switch (fipTest.Measure.MeasureConnector.Fibers.TestConfig.Connector)
            {
                case ConnectorType.SingleFiber:
                    eventMetadata.Add("Connector Type",SingleFiber);
                    break;

                case ConnectorType.SingleFibreTransceiver:
                    eventMetadata.Add("Connector Type",SingleFiberTrans);
                    break;

                case ConnectorType.MultiFiberTransceiver:
                    eventMetadata.Add("Connector Type",MultiFiberTrans);
                    break;

                case ConnectorType.BasicMultiFiber:
                case ConnectorType.ThreeStepsMultiFiber:
                    eventMetadata.Add("Connector Type",MultiFiber);
                    break;
            }

            // Mode combined with polish gives the UI fiber type, which has a separate
            // SingleModeAPC value.
            UiFiberType uiFiberType = fipTest.Measure.MeasureInfo.Connector.TestConfig.Mode.ToUiFiberType(fipTest.Measure.MeasureInfo.Connector.TestConfig.Polish);

            switch (uiFiberType)
            {
                case UiFiberType.SingleMode:
                    eventMetadata.Add("Fiber Type",SingleMode);
                    break;
                case UiFiberType.SingleModeAPC:
                    eventMetadata.Add("Fiber Type", SingleModeApc);
                    break;
                case UiFiberType.MultiMode:
                    eventMetadata.Add("Fiber Type", MultiMode);
                    break;
            }

            eventMetadata.Add("Test Configuration", fipTest.Measure.TestConfigurations.SelectedTestConfig.Name);

            // Multifiber details are added for the three multifiber connector types. This check
            // reads the test's selected configuration, not the measure's.
            if (fipTest.TestConfigurations.SelectedTestConfig.Connector == ConnectorType.BasicMultiFiber
                || fipTest.TestConfigurations.SelectedTestConfig.Connector == ConnectorType.MultiFiberTransceiver
                || fipTest.TestConfigurations.SelectedTestConfig.Connector == ConnectorType.ThreeStepsMultiFiber)
            {
                eventMetadata.Add("Connector Subtype", fipTest.Measure.MeasureConnector.Fibers.TestConfig.ConnectorSub.AsAbbreviatedString());
                eventMetadata.Add("Multifiber Configuration", fipTest.Measure.TestConfigurations.SelectedFiberArrangement.GetName());
                if (fipTest.Measure.TestConfigurations.SelectedKeyOrientation)
                    eventMetadata.Add("Connector Key Orientation", KeyUp);
                else
                    eventMetadata.Add("Connector Key Orientation", KeyDown);
            }

            // Each automatic control is reported only when the probe supports it. Centering and
            // brightness are skipped for three-capture connectors, and auto capture is skipped for
            // multifiber connectors.
            FipHandle fipHandle = this.ConnectionService.ConnectionInfo.FipHandle;
            if (fipHandle.Capability.SupportAutoCenter && !fipHandle.Connector.IsThreeCapture())
                eventMetadata.Add("Auto Centering", fipHandle.Controls.AutoCenter ? Activated : Deactivated);

            if (fipHandle.Capability.SupportAutoFocus)
                eventMetadata.Add("Auto Focus", fipHandle.Controls.AutoFocus ? Activated : Deactivated);

            if (fipHandle.Capability.SupportAutoCapture && !fipHandle.Connector.IsMf())
                eventMetadata.Add("Auto Capture", fipHandle.Controls.AutoCapture ? Activated : Deactivated);

            if (fipHandle.Capability.SupportAutoAnalysis)
                eventMetadata.Add("Auto Analysis", fipHandle.Controls.AutoAnalysis ? Activated : Deactivated);

            if (fipHandle.Capability.SupportBrightness && !fipHandle.Connector.IsThreeCapture())
                eventMetadata.Add("Auto Brightness", fipHandle.Controls.AutoBrightness ? Activated : Deactivated);

            this.analyticsTracker.TrackEvent("OnCapture", eventMetadata);
        }

        private void SendOnCaptureErrorAnalyticsEvent(CaptureState captureState)
        {
            // Don't send event if capture error happend in Testflow mode.
            if (this.TestsBinder.CurrentTest is TestFlowTest)
                return;

            // Sends the state name, for example Timeout, as the error type.
            this.analyticsTracker.TrackEvent("OnCaptureError", "Error Type", captureState.ToString());
        }
    }
}
