/*
 * Reports whether navigation to settings is possible, and performs that navigation.
 */
namespace Ralsanex.Fip.Models.Services
{
    public interface ISettingsService
    {
        bool CanSwitchToSettings { get; }

        void GotoSettings();
    }
}
