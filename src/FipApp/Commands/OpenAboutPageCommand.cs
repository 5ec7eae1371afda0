/*
 * Opens the About modal page, passing ModalState.About and the About resource title to the base
 * modal command.
 */
using FipApp.States;
using Ralsanex.Fip.Models.Analytics;

using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipApp.Commands
{
    class OpenAboutPageCommand : OpenModalPageCommand
    {
        public OpenAboutPageCommand(ApplicationStatesSubject applicationStates) : base(applicationStates, ModalState.About, Resources.About)
        {
        }
    }
}
