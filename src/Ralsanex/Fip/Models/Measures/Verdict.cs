/*
 * Outcome of a measure; NoResult and NotDone equal None (0), Incomplete and Stopped Unknown.
 */
namespace Ralsanex.Fip.Models.Measures
{
    public enum Verdict
    {
        None = 0,
        Pass = 1,
        Fail = 2,
        Unknown = 3,
        NoResult = None,
        NotDone = None,
        Normal = Pass,
        Bad = Fail,
        Incomplete = Unknown,
        Stopped = Unknown
    }
}
