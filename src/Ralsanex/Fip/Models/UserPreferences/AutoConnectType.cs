/*
 * Auto-connect choices numbered 0 to 3, where OFF, LAST_USED and LAN reuse existing values.
 */
namespace Ralsanex.Fip.Models.UserPreferences
{
    public enum AutoConnectType
    {
        Never,
        FirstDetectedUsb,
        LastUsed,
        All,
        OFF = Never,
        LAST_USED = LastUsed,
        LAN = FirstDetectedUsb
    }
}
