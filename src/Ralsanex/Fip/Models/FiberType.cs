/*
 * Fiber types, where SM and Multimode are aliases of SingleMode and MultiMode.
 */
namespace Ralsanex.Fip.Models
{
    public enum FiberType
    {
        SingleMode = 0,
        MultiMode = 1,
        PM = 2,
        SM = SingleMode,
        Multimode = MultiMode
    }
}
