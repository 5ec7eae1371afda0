namespace Ralsanex.Fip.Models.UserPreferences
{
    public enum AutoConnectType
    {
        Never,
        FirstDetectedUsb,
        LastUsed
    }
}
