/*
 * Compatibility levels of a probe; Ready, FirmwareMinorUpdate and SoftwareMinorUpdate alias
 * Compatible, FirmwareUpdateRecommended and SofwareUpdateRecommended (0, 1, 3).
 */
namespace Ralsanex.Fip.Models.Fip
{
    public enum FipCompatibilityStatus
    {
        Compatible = 0,
        FirmwareUpdateRecommended = 1,
        FirmwareMajorUpdate = 2,
        SofwareUpdateRecommended = 3,
        SoftwareMajorUpdate = 4,
        FingerPrintRecommended = 5,
        ServiceMode = 6,
        TooOld = 7,
        Ready = Compatible,
        FirmwareMinorUpdate = FirmwareUpdateRecommended,
        SoftwareMinorUpdate = SofwareUpdateRecommended
    }
}
