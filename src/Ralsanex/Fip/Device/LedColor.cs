/*
 * Probe LED colors, numbered 0 to 3.
 */
namespace Ralsanex.Fip.Device
{
    public enum LedColor
    {
        Green = 0,
        Red = 1,
        Orange = 2,
        Blue = 3
    }
}
