/*
 * Four magnification values, 0 to 3; every other name is an alias equal to one of them.
 */
namespace Ralsanex.Fip.Device
{
    public enum Magnification
    {
        X1 = 0,
        Double = 1,
        Triple = 2,
        X3 = 3,
        Normal = X1,
        x120 = X1,
        M4x = X1,
        MicroscopePos1 = X1,
        X200 = X1,
        x500 = X1,
        X400 = Double,
        XUnknown = Triple,
        x30_to_x50 = X3,
        Polarity = X3,
        Mf10X = X3,
        _5x = X3
    }
}
