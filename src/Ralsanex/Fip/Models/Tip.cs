/*
 * Lists probe tip kinds; Disable aliases Unknown, while UPC and SM alias Male.
 */
namespace Ralsanex.Fip.Models
{
    public enum Tip
    {
        Unknown = 0,
        Male = 1,
        Flat = 2,
        PC1550 = 3,
        PC1250 = 4,
        HighDensity = 5,
        MultiMode = 6,
        Disable = Unknown,
        UPC = Male,
        SM = Male
    }
}
