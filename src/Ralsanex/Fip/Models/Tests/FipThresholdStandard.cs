/*
 * Names the two threshold standards, with Iec stored as 0 and Corning as 1.
 */
namespace Ralsanex.Fip.Models.Tests
{
    public enum FipThresholdStandard
    {
        Iec = 0,
        Corning = 1
    }
}
