/*
 * Three-way simulator inspection outcome: pass, fail or error.
 */
namespace Ralsanex.Fip.Api.Fip.Simulator
{
    internal enum FipInspectionResult
    {
        Pass,
        Fail,
        Error
    }
}
