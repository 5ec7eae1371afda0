/*
 * Connector subtypes, where several names share a value: MPO, UK, X and Compliance all equal 0.
 */
namespace Ralsanex.Fip.Models
{
    public enum ConnectorSubType
    {
        Fixed = 0,
        MPO = Fixed,
        MTP = 2,
        UX = 3,
        Mdc = 4,
        UK = Fixed,
        X = MPO,
        Y1 = MTP,
        Y2 = UX,
        Compliance = MPO,
        NonCompliance = MTP
    }
}
