/*
 * Source check result in which NoError aliases NoProblem, so the two compare equal.
 */
namespace Ralsanex.Fip.Api.Fip.WiFi.Probe.Analysis
{
    enum SourceStatus
    {
        NoProblem,
        AlwaysOff,
        AlwaysOn,
        NoError = NoProblem
    }
}
