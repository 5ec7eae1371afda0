/*
 * Default settings service: it never allows switching to settings, and `GotoSettings` does
 * nothing. Both members are virtual for subclasses to replace.
 */
using Ralsanex.Fip.Models.Services;

namespace Ralsanex.Fip.ViewModels.Services
{
    public class SettingsService : ISettingsService
    {
        public virtual bool CanSwitchToSettings
        {
            get { return false; }
        }

        public virtual void GotoSettings()
        {
        }
    }
}
