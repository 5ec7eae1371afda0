/*
 * Auto-navigate choices: Never (0), Always (1) and OnlyOnPass (2).
 */
namespace Ralsanex.Fip.Models.UserPreferences
{
    public enum AutoNavigateType
    {
        Never = 0,
        Always,
        OnlyOnPass
    }
}
