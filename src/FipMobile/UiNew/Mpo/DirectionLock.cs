/*
 * Lock on no axis, on X or on Y; None is zero.
 */
namespace FipMobile.UiNew.Mpo
{
    public enum DirectionLock
    {
        None = 0,
        X = 1,
        Y = 2
    }
}
