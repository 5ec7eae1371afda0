/*
 * Chooses the view to show from the application state, the modal state, and whether the test
 * config's connector is an MF one. It also republishes the enabled state and title of the
 * live-video and last-measurement commands as its own properties, through ChainProperty. A state
 * change always updates ModalState. The selected view is recalculated only when no modal state is
 * active. States that have no case leave the current view in place.
 */
using FipApp.Commands;
using FipApp.States;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Mvvm;

namespace FipApp.ViewModels
{
    class FipTabViewModel : BaseViewModel
    { 
        public enum Views
        {
            None,
            Disconnected,
            ConnectionInProgress,
            FirmwareUpdateInProgress,
            LiveVideo,
            LiveVideoMpo,
            CaptureInProgress,
            AnalysisInProgress,
            AnalysisInProgressMpo,
            Capture,
            CaptureMpo,
            Measure,
            MeasureMpo,
            /// <summary>
            /// Same value as None, which is also the default of the backing field before any state
            /// arrives.
            /// </summary>
            Undefined = None
        }

        public FipTabViewModel.Views SelectedView
        {
            get => _selectedViews;
            // Passes a callback that logs the new value.
            protected set => this.ChangeProperty(PropertySelectedView, value, ref _selectedViews, null,
                v =>
                {
                    Log.LogInfo(this,"new SelectedView: " + v);
                });
        }

        public static string PropertySelectedView = "SelectedView";
        public static string PropertyApplicationState = "ApplicationState";

        public ModalState ModalState
        {
            get => _modalState;
            protected set => this.ChangeProperty(PropertyModalState, value, ref _modalState);
        }

        public static string PropertyModalState = "ModalState";
        public static string PropertyLiveVideoTabTitle = "LiveVideoTabTitle";
        public static string PropertyMeasureTabTitle = "MeasureTabTitle";
        public static string PropertyCanGoToLiveVideo = "CanGoToLiveVideo";
        public static string PropertyCanGoToLastMeasurement = "CanGoToLastMeasurement";

        private FipTabViewModel.Views _selectedViews;
        private ModalState _modalState;
        private readonly IMeasureInfo _measureInfo;
        private readonly StatesBinder _statesBinder;
        private readonly GoToLastMeasurementCommand _goToLastMeasureCommand;
        private readonly GoToLiveVideoCommand _goToLiveVideoCommand;

        public FipTabViewModel(CommandFactory commandFactory, IMeasureInfo measureInfo, StatesBinder statesBinder)
        {
            _measureInfo = measureInfo;
            _statesBinder = statesBinder;
            _goToLiveVideoCommand = commandFactory.GetCommand<GoToLiveVideoCommand>();
            _goToLastMeasureCommand = commandFactory.GetCommand<GoToLastMeasurementCommand>();
            // Each ChainProperty forwards a command's property-change notification under this view
            // model's property name, so the getters below are reread by bindings.
            ChainProperty(_goToLiveVideoCommand, ChangeStateCommand.PropertyEnabled, PropertyCanGoToLiveVideo);
            ChainProperty(_goToLiveVideoCommand, ChangeStateCommand.PropertyTitle, PropertyLiveVideoTabTitle);
            ChainProperty(_goToLastMeasureCommand, ChangeStateCommand.PropertyEnabled, PropertyCanGoToLastMeasurement);
            ChainProperty(_goToLastMeasureCommand, ChangeStateCommand.PropertyTitle, PropertyMeasureTabTitle);
            _statesBinder.Initialize(SubjectChange);
        }

        public bool CanGoToLiveVideo => _goToLiveVideoCommand.Enabled;

        public bool CanGoToLastMeasurement => _goToLastMeasureCommand.Enabled;

        public string LiveVideoTabTitle => _goToLiveVideoCommand.Title;

        public string MeasureTabTitle => _goToLastMeasureCommand.Title;

        private void SubjectChange(ApplicationStates oldStates, ApplicationStates newStates)
        {
            // Copied before the check, so the modal state stays current even when the view is left
            // unchanged.
            ModalState = newStates.ModalState;
            if (newStates.ModalState != ModalState.None)
            {
                return;
            }

            // With no test config the connector counts as non-MF.
            var isMpo = _measureInfo.Connector.TestConfig != null &&
                        _measureInfo.Connector.TestConfig.Connector.IsMf();
            var hasValidMeasureResults = _measureInfo.MeasureState != FipMeasureState.NoResults;
            switch (newStates.ApplicationState)
            {
                case ApplicationState.Disconnected:
                    SelectedView = Views.Disconnected;
                    break;
                case ApplicationState.ConnectionInProgress:
                    SelectedView = Views.ConnectionInProgress;
                    break;
                case ApplicationState.FirmwareUpdateInProgress:
                    SelectedView = Views.FirmwareUpdateInProgress;
                    break;
                case ApplicationState.LiveVideo:
                    SelectedView = isMpo ? Views.LiveVideoMpo : Views.LiveVideo;
                    break;
                case ApplicationState.CaptureInProgress:
                    // An MF capture in progress shares the AnalysisInProgressMpo view.
                    SelectedView = isMpo ? Views.AnalysisInProgressMpo : Views.CaptureInProgress;
                    break;
                case ApplicationState.AnalysisInProgress:
                    SelectedView = isMpo ? Views.AnalysisInProgressMpo : Views.AnalysisInProgress;
                    break;
                case ApplicationState.Capture:
                    SelectedView = isMpo ? Views.CaptureMpo : Views.Capture;
                    break;
                case ApplicationState.Measure:
                    // The MPO measure view also needs results. Example: an MF connector with
                    // MeasureState NoResults gives Views.Measure.
                    SelectedView = isMpo && hasValidMeasureResults ? Views.MeasureMpo : Views.Measure;
                    break;
            }
        }

        public void GoToLiveVideo()
        {
            // Both navigation commands run with a null parameter.
            _goToLiveVideoCommand.Execute(null);
        }

        public void GoToLastMeasurement()
        {
            _goToLastMeasureCommand.Execute(null);
        }
    }
}
