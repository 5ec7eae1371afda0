/*
 * Flags of the probe links to search; FullScan combines all four, value 15.
 */
namespace Ralsanex.Fip.Models.Fip
{
    [System.Flags]
    public enum FipFilter
    {
        None = 0,
        Bluetooth = 1,
        Wifi = 2,
        USB = 4,
        Opticalchuck = 8,
        FullScan = Bluetooth | Wifi | USB | Opticalchuck,
        WiFi = Wifi
    }
}
