/*
 * Focus grade; OutOfFocus, Bad and Low equal NOK, Medium Marginal, High OK.
 */
namespace Ralsanex.Fip.Models
{
    public enum FocusLikeliness
    {
        NOK = 0,
        Marginal = 1,
        OK = 2,
        OutOfFocus = NOK,
        Bad = NOK,
        Low = NOK,
        Medium = Marginal,
        High = OK
    }
}
