/*
 * Decides, from the current application and modal states held by a StatesBinder, whether the
 * connector view is active and whether a three-capture connector may be shown. The constructor
 * hands SubjectChange to the binder, so each state change refreshes the connector through the base
 * class and then updates the MPO capture process view model. GetCurrentConnector reads the test
 * configuration's connector and, in measure, report and import states, replaces it with the one
 * user preferences accept. CanDisplay3CapturesConnector builds on that connector.
 */
using FipApp.States;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Models;

using System;

using Ralsanex.Fip.Extensions;


namespace FipApp.Controllers
{
    class ApplicationConnectorViewModel : SelectableMpoConnectorViewModel
    {
        readonly StatesBinder _statesBinder;
        readonly UserPreferencesModel _userPreferencesModel;
        readonly MpoCaptureProcessViewModel _mpoCaptureProcessViewModel;
        readonly IMeasureInfo _measureInfo;

        public ApplicationConnectorViewModel(IMeasureInfo measureInfo, FocusViewModel focusViewModel,
            StatesBinder statesBinder,UserPreferencesModel userPreferencesModel,
            MpoCaptureProcessViewModel mpoCaptureProcessViewModel)
            : base(measureInfo,focusViewModel)
        {
            _statesBinder = statesBinder;
            _userPreferencesModel = userPreferencesModel;
            _mpoCaptureProcessViewModel = mpoCaptureProcessViewModel;
            _measureInfo = measureInfo;
            // After this registration the binder calls SubjectChange with the old and new states,
            // and that drives both refreshes below.
            _statesBinder.Initialize(SubjectChange);
        }

        void SubjectChange(ApplicationStates oldStates, ApplicationStates newStates)
        {
            RefreshConnector(false);
            RefreshMpoCaptureProcessViewModel();
        }

        /// <summary>
        /// The base check must pass first. In LiveVideo only Mpo or Macx counts. In the five
        /// measure and report states the connector must satisfy IsMf, a measure state must be set
        /// and no Archive modal may be open. Every other state returns false.
        /// </summary>
        protected override bool ConnectorIsActive()
        {
            if (!base.ConnectorIsActive())
                return false;

            switch (_statesBinder.CurrentStates.ApplicationState)
            {
                case ApplicationState.LiveVideo:
                    return Connector == ConnectorType.Mpo || Connector == ConnectorType.Macx;
                case ApplicationState.ImportEnd:
                case ApplicationState.MeasureReceived:
                case ApplicationState.ArchiveMeasureDisplayed:
                case ApplicationState.ReportGenerated:
                case ApplicationState.ReportAvailable:
                    return Connector.IsMf() && MeasureInfo.MeasureState != FipMeasureState.NotSet &&
                           _statesBinder.CurrentStates.ModalState != ModalState.Archive;
            }

            return false;
        }

        /// <summary>
        /// Does nothing while any modal state is set. Disconnected resets the capture process.
        /// Every other state refreshes it, with capture instructions shown only in LiveVideo.
        /// </summary>
        void RefreshMpoCaptureProcessViewModel()
        {
            if (_statesBinder.CurrentStates.ModalState != ModalState.None)
                return;

            bool displayCaptureInstructions = _statesBinder.CurrentStates.ApplicationState == ApplicationState.LiveVideo;

            if (_statesBinder.CurrentStates.ApplicationState == ApplicationState.Disconnected)
                _mpoCaptureProcessViewModel.Reset();
            else
                _mpoCaptureProcessViewModel.RefreshState(displayCaptureInstructions);
        }

        /// <summary>
        /// Returns Single when no test configuration exists. ArchiveMeasureDisplayed is not in the
        /// list below, so in that state the configured connector is returned as is, without the
        /// user-preference check.
        /// </summary>
        ConnectorType GetCurrentConnector()
        {
            var testConfig = _measureInfo.Connector.TestConfig;

            if (testConfig == null)
                return ConnectorType.Single;

            var connector = _measureInfo.Connector.TestConfig.Connector;

            switch (_statesBinder.CurrentStates.ApplicationState)
            {
                case ApplicationState.MeasureReceived:
                case ApplicationState.ReportGenerated:
                case ApplicationState.ImportBegin:
                case ApplicationState.ImportEnd:
                case ApplicationState.ReportAvailable:
                    connector = _userPreferencesModel.GetValidConnector(connector);
                    break;
            }

            return connector;
        }

        /// <summary>
        /// Both conditions must hold. A three-capture connector in LiveVideo, for example, still
        /// returns false because LiveVideo is not among the listed states.
        /// </summary>
        public bool CanDisplay3CapturesConnector()
        {
            var connector = GetCurrentConnector();
            if (!connector.IsThreeCapture())
                return false;

            switch (_statesBinder.CurrentStates.ApplicationState)
            {
                case ApplicationState.MeasureReceived:
                case ApplicationState.ArchiveMeasureDisplayed:
                case ApplicationState.ReportGenerated:
                case ApplicationState.ImportEnd:
                case ApplicationState.ReportAvailable:
                    return true;
            }

            return false;
        }
    }
}
