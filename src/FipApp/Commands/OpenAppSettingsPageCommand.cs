/*
 * Opens the application settings modal page, handing ModalState.AppSettings and the
 * ApplicationSettings resource title to the base modal command.
 */
using FipApp.States;
using Ralsanex.Fip.Models.Analytics;

using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipApp.Commands
{
    class OpenAppSettingsPageCommand : OpenModalPageCommand
    {
        public OpenAppSettingsPageCommand(ApplicationStatesSubject applicationStates) : base(applicationStates, ModalState.AppSettings, Resources.ApplicationSettings)
        {
        }
    }
}
