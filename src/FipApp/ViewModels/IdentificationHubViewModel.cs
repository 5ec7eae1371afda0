/*
 * Links the identification screens to the close command and to the application state.
 */
using FipApp.Commands;
using FipApp.States;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Ralsanex.Mvvm;

namespace FipApp.ViewModels
{
    class IdentificationHubViewModel : BaseViewModel
    {
        private readonly CloseModalIdentificationCommand _closeCommand;
        private readonly ApplicationStatesSubject _applicationStates;

        public IdentificationHubViewModel
        (
            CloseModalIdentificationCommand closeCommand,
            ApplicationStatesSubject applicationStates
        )
        {
            _closeCommand = closeCommand;
            _applicationStates = applicationStates;
        }

        public void SetCurrentViewModelActive(TabbedViewModel viewModel)
        {
            // The close command acts on whichever view model was set here last.
            _closeCommand.CurrentViewModel = viewModel;
        }

        /// <summary>
        /// True only while the modal state is Identification.
        /// </summary>
        public bool IdentificationAsStartingPage => _applicationStates.ModalState == ModalState.Identification;

        public bool OwnerStateSupportIncrement()
        {
            // True only in Disconnected and LiveVideo; every other state gives false.
            switch (_applicationStates.ApplicationState)
            {
                case ApplicationState.Disconnected:
                case ApplicationState.LiveVideo:
                    return true;
                default:
                    return false;
            }
        }
    }
}
