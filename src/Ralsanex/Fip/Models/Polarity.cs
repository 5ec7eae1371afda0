/*
 * Polarity letters A to D plus None and Unknown; TypeA to TypeD alias them.
 */
namespace Ralsanex.Fip.Models
{
    public enum Polarity
    {
        None = 0,
        A = 1,
        B = 2,
        C = 3,
        D = 4,
        Unknown = 5,
        TypeA = A,
        TypeB = B,
        TypeC = C,
        TypeD = D
    }
}
