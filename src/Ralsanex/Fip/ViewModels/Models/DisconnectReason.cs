/*
 * Reasons for a disconnect. Closing and GoToSleep are aliases with the same values as
 * ApplicationClosed and ApplicationSleeping.
 */
namespace Ralsanex.Fip.ViewModels.Models
{
    public enum DisconnectReason
    {
        Irresponsive,
        RequestByUser,
        FirmwareUpdateCompleted,
        ApplicationSleeping,
        ApplicationClosed,
        Unknown,
        Closing = ApplicationClosed,
        GoToSleep = ApplicationSleeping
    }
}
