/*
 * Continuity of a fiber, with aliases: NotAnalyzed, Undefined and Unknown equal NoInformation (0),
 * and Discontinuity equals Fail.
 */
namespace Ralsanex.Fip.Models
{
    public enum Continuity
    {
        NoInformation = 0,
        Pass = 1,
        Fail = 2,
        NoPlug = 3,
        NotAnalyzed = NoInformation,
        Undefined = NoInformation,
        Unknown = NoInformation,
        Discontinuity = Fail
    }
}
