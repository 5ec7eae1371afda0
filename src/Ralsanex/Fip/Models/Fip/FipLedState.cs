/*
 * LED state: off, on or blinking; Led aliases On.
 */
namespace Ralsanex.Fip.Models.Fip
{
    public enum FipLedState
    {
        Off = 0,
        On = 1,
        Blinking = 2,
        Led = On
    }
}
