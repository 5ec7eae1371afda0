/*
 * Numbers the probe's extension-unit properties from 1 to 12. Each name in the second group is an
 * alias with one of those same numbers, so a switch over this enum cannot have cases for both an
 * alias and the name it copies.
 */
namespace Ralsanex.Fip.Device
{
    public enum ExtensionUnitProperty
    {
        PowerMode = 1,
        Focus = 2,
        LedState = 3,
        Brightness = 4,
        AutoCenter = 5,
        CladdingSize = 6,
        FiberType = 7,
        AutoCapture = 8,
        Magnification = 9,
        CaptureButton = 10,
        MfOverlay = 11,
        Tip = 12,
        SensitivitySettings = PowerMode,
        ProcessorCode = LedState,
        ActiveMask = AutoCenter,
        CladThreshold = CladdingSize,
        ConnectorSetting = FiberType,
        EnergyMask = AutoCapture,
        MagNumberSetting = Magnification,
        CalEventAction = CaptureButton,
        GuideLineMask = MfOverlay,
        TipDevice = Tip
    }
}
