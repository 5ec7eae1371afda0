/*
 * Opens the archive modal page, handing ModalState.Archive and the TitleArchive resource title to
 * the base modal command.
 */
using FipApp.States;
using Ralsanex.Fip.Models.Analytics;

using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipApp.Commands
{
    class OpenArchivePageCommand : OpenModalPageCommand
    {
        public OpenArchivePageCommand(ApplicationStatesSubject applicationStates) : base(applicationStates, ModalState.Archive, Resources.TitleArchive)
        {
        }
    }
}
