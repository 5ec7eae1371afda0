/*
 * Cable direction; AB equals Upstream (1) and BA Downstream (2).
 */
namespace Ralsanex.Fip.Models.Identifications
{
    public enum CableDirection
    {
        Unidirectional = 0,
        Upstream = 1,
        Downstream = 2,
        AB = Upstream,
        BA = Downstream
    }
}
