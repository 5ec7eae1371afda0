/*
 * Touch tracking states: reset, one finger down, or several down.
 */
namespace FipMobile.Droid.Ui.Touch
{
    public enum FingerStates
    {
        Reset = 0,
        SingleDown = 1,
        MultipleDown = 2
    }
}
