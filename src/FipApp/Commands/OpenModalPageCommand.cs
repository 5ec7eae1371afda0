/*
 * Base command for opening a modal page: it stores the target modal state and the display text,
 * and on execution switches the shared application states to that modal.
 */
using FipApp.States;
using Ralsanex.Fip.ViewModels.Commands;

namespace FipApp.Commands
{
    internal class OpenModalPageCommand : ValidStateCommand
    {
        protected readonly ApplicationStatesSubject ApplicationStates;
        private readonly ModalState _modalState;

        public OpenModalPageCommand(ApplicationStatesSubject applicationStates, ModalState modalState, string text)
        {
            ApplicationStates = applicationStates;
            _modalState = modalState;
            Text = text;
        }

        public override void Execute(object parameter)
        {
            // Re-checks CanExecute so a direct call cannot open the modal while the command is
            // disabled.
            if (!CanExecute(parameter))
                return;

            ApplicationStates.SetModalState(_modalState);
        }
    }
}
