/*
 * LED state: Off, which is zero and the default, or On.
 */
namespace Ralsanex.Fip.Api.Fip.Probe
{
    public enum Led
    {
        Off = 0,
        On = 1
    }
}
