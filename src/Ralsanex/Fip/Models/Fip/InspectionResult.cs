/*
 * Inspection outcome; NotInspected and NotConfigured equal None, the zero default.
 */
namespace Ralsanex.Fip.Models.Fip
{
    public enum InspectionResult
    {
        None = 0,
        Pass = 1,
        Fail = 2,
        Error = 3,
        Warning = 4,
        Unknown = 5,
        NotInspected = None,
        NotConfigured = None
    }
}
