/*
 * Binds the help modal state to the shared open-modal command, titled with the help resource
 * string, with no enabling logic of its own.
 */
using FipApp.States;
using Ralsanex.Fip.Resources.Properties;

namespace FipApp.Commands
{
    internal class OpenHelpPageCommamd : OpenModalPageCommand
    {
        public OpenHelpPageCommamd(ApplicationStatesSubject applicationStates)
            : base(applicationStates, ModalState.Help, Ralsanex.Fip.Resources.Properties.Fip.Resources.Help)
        { }
    }
}
