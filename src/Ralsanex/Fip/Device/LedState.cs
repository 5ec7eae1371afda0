/*
 * Probe LED modes: off is 0, on is 1, blinking is 2.
 */
namespace Ralsanex.Fip.Device
{
    public enum LedState
    {
        Off = 0,
        On = 1,
        Blinking = 2
    }
}
