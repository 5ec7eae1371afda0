namespace Ralsanex.Fip.Models.UserPreferences
{
    public enum AutoConnectType
    {
        Never,
        FirstDetectedUsb,
        LastUsed,
        OFF = Never,
        LAST_USED = LastUsed,
        LAN = FirstDetectedUsb,
        All = FirstDetectedUsb
    }
}
