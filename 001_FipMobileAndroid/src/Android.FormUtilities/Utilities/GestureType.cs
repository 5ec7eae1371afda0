namespace FipMobile.Ui.Utilities
{
    public enum GestureType
    {
        Tap = 0,
        DoubleTap = 1,
        LongPress = 2
    }
}
