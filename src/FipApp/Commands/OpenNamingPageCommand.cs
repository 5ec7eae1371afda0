/*
 * Opens the naming modal through the shared open-modal command, labeled with the measurement-name
 * resource string.
 */
using FipApp.States;
using Ralsanex.Fip.Resources.Properties;

namespace FipApp.Commands
{
    internal class OpenNamingPageCommand : OpenModalPageCommand
    {
        public OpenNamingPageCommand(ApplicationStatesSubject applicationStates)
            : base(applicationStates, ModalState.Naming, Ralsanex.Fip.Resources.Properties.Fip.Resources.MeasurementName)
        { }
    }
}
