/*
 * Exposes the settings service as an ICommand, ignoring the parameter. CanExecute returns the
 * service's CanSwitchToSettings, and Execute calls GotoSettings.
 */
using System;
using System.Windows.Input;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.ViewModels.Commands;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class GotoSettingsCommand: ICommand
    {
        private readonly ISettingsService _settingsService;

        public GotoSettingsCommand(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        #region EventHandler

        /// <summary>
        /// This class never raises the event, so a change in CanSwitchToSettings is not signalled
        /// through it.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion
        #region ICommand implementation

        public bool CanExecute(object parameter)
        {
            return _settingsService.CanSwitchToSettings;
        }

        public void Execute(object parameter)
        {
            _settingsService.GotoSettings();
        }
        #endregion
    }
}
