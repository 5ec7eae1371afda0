/*
 * Opens the support modal through the shared open-modal command, labeled with the support resource
 * string.
 */
using FipApp.States;
using Ralsanex.Fip.Resources.Properties;

namespace FipApp.Commands
{
    internal class OpenSupportPageCommand : OpenModalPageCommand
    {
        public OpenSupportPageCommand(ApplicationStatesSubject applicationStates)
            : base(applicationStates, ModalState.Support, Ralsanex.Fip.Resources.Properties.Fip.Resources.Support)
        { }
    }
}
