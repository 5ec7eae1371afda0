/*
 * Has no named values; a default GestureType is 0.
 */
namespace FipMobile.Ui.Utilities
{
    public enum GestureType
    {
    }
}
