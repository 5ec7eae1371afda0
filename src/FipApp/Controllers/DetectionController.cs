/*
 * Runs device detection only while the app is disconnected with no modal or secondary state, no
 * valid handle, the user present, and not sleeping. RefreshDetection recomputes this and starts or
 * stops detection. It runs on every state change, on handle changes, and when IsUserPresent
 * changes value. StartDetection itself also refuses to start while sleeping, which covers calls
 * that do not go through RefreshDetection.
 */
using Ralsanex.Fip.ViewModels.ViewModels.Connection;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.Models.Fip;
using FipApp.States;

namespace FipApp.Controllers
{
    internal class DetectionController : DisconnectedViewModel
    {
        private readonly StatesBinder _statesBinder;
        private readonly ConnectionInfoBase _connectionInfo;

        private bool _isUserPresent;

        public DetectionController(DetectionThreadLoop detectionThreadLoop, ConnectCommand connectCommand,
                                   GotoSettingsCommand gotoSettingsCommand, AutoConnectActivator autoConnectActivator,
                                   StatesBinder statesBinder, ConnectionInfoBase connectionInfo)
            :base(detectionThreadLoop, connectCommand, gotoSettingsCommand, autoConnectActivator)
        {
            _statesBinder = statesBinder;
            _connectionInfo = connectionInfo;
            // Starts true so presence does not block detection before the first update.
            _isUserPresent = true;

            _connectionInfo.PropertyChanged += ConnectionInfoOnPropertyChanged;
            _statesBinder.Initialize(SubjectChange);
        }

        private void ConnectionInfoOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ConnectionInfoBase.PropertyFipHandle)
            {
                RefreshDetection();
            }
        }

        public bool IsUserPresent
        {
            get { return _isUserPresent; }
            set
            {
                // Only real changes refresh, so assigning the same value again neither starts nor
                // stops detection.
                if (_isUserPresent != value)
                {
                    _isUserPresent = value;
                    RefreshDetection();
                }
            }
        }

        private void SubjectChange(ApplicationStates oldStates, ApplicationStates newStates)
        {
            RefreshDetection();
        }

        public override void StartDetection()
        {
            if (_statesBinder.CurrentStates.ApplicationSecondaryState != ApplicationSecondaryState.Sleeping)
                base.StartDetection();
        }

        private void RefreshDetection()
        {
            // Any failing condition stops detection, so it also halts as soon as a handle becomes
            // valid.
            if (IsValidState()
                &&
                !_connectionInfo.FipHandleIsValid()
                &&
                _isUserPresent
                &&
                _statesBinder.CurrentStates.ApplicationSecondaryState != ApplicationSecondaryState.Sleeping)
                StartDetection();
            else
                StopDetection();
        }

        private bool IsValidState()
        {
            ApplicationState applicationState = _statesBinder.CurrentStates.ApplicationState;
            // Example: Disconnected with the Help modal open returns false, stopping detection
            // until the modal closes.
            if (applicationState != ApplicationState.Disconnected)
                return false;

            return
                _statesBinder.CurrentStates.ModalState == ModalState.None
                &&
                _statesBinder.CurrentStates.ApplicationSecondaryState == ApplicationSecondaryState.None;
        }
    }
}
