/*
 * Simulator delay modes, in which NoDelay is an alias that shares Fast's value.
 */
namespace Ralsanex.Fip.Api.Fip.Simulator
{
    public enum DelayMode
    {
        Normal,
        Fast,
        UnitTesting,
        NoDelay = Fast
    }
}
