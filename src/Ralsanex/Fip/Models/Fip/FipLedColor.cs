/*
 * LED colors, numbered from Green (0) to Blue (3).
 */
namespace Ralsanex.Fip.Models.Fip
{
    public enum FipLedColor
    {
        Green = 0,
        Red = 1,
        Orange = 2,
        Blue = 3
    }
}
