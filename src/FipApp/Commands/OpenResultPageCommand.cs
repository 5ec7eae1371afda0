/*
 * Opens the result modal through the shared open-modal command, titled with the measurement-result
 * resource string.
 */
using FipApp.States;
using Ralsanex.Fip.Resources.Properties;

namespace FipApp.Commands
{
    internal class OpenResultPageCommand : OpenModalPageCommand
    {
        public OpenResultPageCommand(ApplicationStatesSubject applicationStates)
            : base(applicationStates, ModalState.Result, Ralsanex.Fip.Resources.Properties.Fip.Resources.MeasurementResultTitle)
        { }
    }
}
