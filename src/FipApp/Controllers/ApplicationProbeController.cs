/*
 * Links the probe controller to the application state machine in both directions. State changes
 * reach SubjectChange, which acts on them: any modal other than Paused stops live video and leaves
 * the measure, and Capture or Measure stops video and starts sampling. LiveVideo starts video,
 * first starting a new measure when flagged, and AnalysisInProgress stops video. In the other
 * direction, the capture, analysis and pause overrides set the application or modal state. The
 * _startNewMeasureOnLiveVideo flag ties the two together, being recomputed when a capture begins
 * and consumed on the next LiveVideo state.
 */
using Ralsanex.Fip.ViewModels.Controllers;
using Ralsanex.Fip.ViewModels.ViewModels.Capture;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Services;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.ViewModels.Commands;
using FipApp.States;
using FipApp.Services;
using Ralsanex.Fip.Extensions;

namespace FipApp.Controllers
{
    internal class ApplicationProbeController : ProbeControllerProxy
    {
        private readonly StatesBinder _statesBinder;
        /// <summary>
        /// Starts true so the first LiveVideo state begins a new measure, is cleared once consumed,
        /// and is reset at CaptureInProgress.
        /// </summary>
        private bool _startNewMeasureOnLiveVideo;

        public ApplicationProbeController(ProbeControllerFactory probeControllerFactory, IAnalyticsTracker analyticsTracker,
                                          CommandsController commandsController, UserPreferencesModel userPreferences,
                                          ApplicationConnectionService connectionService, IMeasureInfo measureInfo, SaveTestHelper saveTestHelper,
                                          StatesBinder statesBinder, IUserMessageHandler userMessage, TestsBinder testsBinder)
            : base(probeControllerFactory, analyticsTracker, userPreferences, connectionService, measureInfo, saveTestHelper,
                   testsBinder, userMessage, commandsController.GetCommand<CreateDumpFileCommand>())
        { 
            _statesBinder = statesBinder;
            _startNewMeasureOnLiveVideo = true;
            _statesBinder.Initialize(SubjectChange);
        }

        private void SubjectChange(ApplicationStates oldStates, ApplicationStates newStates)
        {
            // Modal states take priority over the application state: Paused passes leaveMeasure
            // false, while every other modal passes true.
            if (newStates.ModalState != ModalState.None)
            {
                bool leaveMeasure = newStates.ModalState != ModalState.Paused;

                StopLiveVideo(true, leaveMeasure);
            }
            else if (newStates.ApplicationState != ApplicationState.None)
            {
                if (newStates.ModalState != ModalState.None)
                    return;

                switch (newStates.ApplicationState)
                {
                    case ApplicationState.Capture:
                    case ApplicationState.Measure:
                        {
                            // Capture and Measure both stop video before sampling starts.
                            StopLiveVideo(true, false);
                            StartSampling();

                            break;
                        }
                    case ApplicationState.LiveVideo:
                        {
                            // Example: when a capture began with no measure pending,
                            // CaptureInProgress set the flag true, so returning to LiveVideo calls
                            // StartNewMeasure once before video restarts.
                            if (_startNewMeasureOnLiveVideo)
                            {
                                _startNewMeasureOnLiveVideo = false;
                                MeasureInfo.StartNewMeasure();
                            }

                            StartLiveVideo();
                            break;
                        }
                    case ApplicationState.AnalysisInProgress:
                        {
                            StopLiveVideo(false, true);
                            break;
                        }
                    case ApplicationState.CaptureInProgress:
                        {
                            // If a measure is waiting to be processed the flag becomes false, so
                            // the next LiveVideo keeps that measure.
                            _startNewMeasureOnLiveVideo = !MeasureInfo.HasMeasureToProcess();
                            break;
                        }
                }
            }
        }

        public override bool CanCapture(FipSample sample)
        {
            // Without a valid device handle, the Capture and Measure states allow capture, and
            // every other case defers to the base rule.
            if (!ConnectionService.ConnectionInfo.FipHandleIsValid())
            {
                ApplicationState state = _statesBinder.CurrentStates.ApplicationState;
                if (
                    state == ApplicationState.Capture
                    ||
                    state == ApplicationState.Measure
                    )
                    return true;
            }

            return base.CanCapture(sample);
        }

        /// <summary>
        /// Acts as the capture trigger: in any modal it only resumes from Paused, in LiveVideo it
        /// captures, and in Capture or Measure it returns to live video; every path returns true.
        /// </summary>
        public override bool Capture(bool fromProbeButton)
        {
            ApplicationStates currentStates = _statesBinder.CurrentStates;
            if (currentStates.ModalState != ModalState.None)
            {
                if (currentStates.ModalState == ModalState.Paused)
                {
                    Pause(false);
                }

                return true;
            }


            if (currentStates.ApplicationState == ApplicationState.LiveVideo)
            {
                // Where CanDisplayCaptureInProgress is true, the state switches before the base
                // capture runs; otherwise CaptureInProgress switches it once captures are
                // completed.
                if (CanDisplayCaptureInProgress())
                    _statesBinder.ApplicationStatesSubject.SetApplicationState(ApplicationState.CaptureInProgress);
                base.Capture(fromProbeButton);

            }
            else if (currentStates.ApplicationState == ApplicationState.Capture ||
                currentStates.ApplicationState == ApplicationState.Measure)
            {
                StartLiveVideo();
            }

            return true;
        }

        protected override void CaptureComplete(bool trySave, bool forceSave)
        {
            base.CaptureComplete(trySave, forceSave);
            // Moving to Capture leads SubjectChange to stop video and start sampling.
            _statesBinder.ApplicationStatesSubject.SetApplicationState(ApplicationState.Capture);
        }

        protected override void CaptureInProgress()
        {
            base.CaptureInProgress();

            if (!CanDisplayCaptureInProgress()
                &&
                MeasureInfo.CaptureParameters.CapturesCompleted)
                _statesBinder.ApplicationStatesSubject.SetApplicationState(ApplicationState.CaptureInProgress);
        }

        protected override void AnalysisInProgress()
        {
            base.AnalysisInProgress();
            _statesBinder.ApplicationStatesSubject.SetApplicationState(ApplicationState.AnalysisInProgress);
        }

        public override void Pause(bool pause)
        {
            // Only toggles between None and Paused, so pausing never replaces another open modal
            // and resuming never closes one.
            if (pause)
            {
                if (_statesBinder.ApplicationStatesSubject.ModalState == ModalState.None)
                    _statesBinder.ApplicationStatesSubject.SetModalState(ModalState.Paused);
            }
            else
            {
                if (_statesBinder.ApplicationStatesSubject.ModalState == ModalState.Paused)
                    _statesBinder.ApplicationStatesSubject.SetModalState(ModalState.None);
            }
        }

        private bool CanDisplayCaptureInProgress()
        {
            return Connector.IsSf();
        }

    }
}
