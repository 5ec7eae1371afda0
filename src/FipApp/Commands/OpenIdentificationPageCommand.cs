/*
 * Opens the identification modal through the shared open-modal command, labeled with the
 * identification title resource, and adds no enabling rules of its own.
 */
using FipApp.States;
using Ralsanex.Fip.Resources.Properties;
using Ralsanex.Fip.ViewModels.Services;

namespace FipApp.Commands
{
    internal class OpenIdentificationPageCommand : OpenModalPageCommand
    {
        public OpenIdentificationPageCommand(ApplicationStatesSubject applicationStates)
            : base(applicationStates, ModalState.Identification, Ralsanex.Fip.Resources.Properties.Fip.Resources.TitleIdentification)
        { }
    }
}
