/*
 * Transition orientations, from None as 0 through All as 6.
 */
namespace FipMobile.UiNew.Mpo
{
    public enum TransitionOrientation
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 3,
        Bottom = 4,
        Center = 5,
        All = 6
    }
}
