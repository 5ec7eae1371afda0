/*
 * Probe modes; Wifi, Normal and Production all equal WiFi (1), not Usb.
 */
namespace Ralsanex.Fip.Models.Fip
{
    public enum FipMode
    {
        None = 0,
        WiFi = 1,
        Usb = 2,
        Bluetooth = 3,
        Fingerprint = 4,
        Blending = 5,
        Mpo = 6,
        Connecting = 7,
        Connected = 8,
        Wifi = WiFi,
        Normal = WiFi,
        Production = WiFi
    }
}
