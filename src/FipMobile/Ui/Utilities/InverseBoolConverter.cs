/*
 * Inverts a bound bool; through the two-argument base constructor, a null value yields true.
 */
namespace FipMobile.Ui.Utilities
{
    class InverseBoolConverter : BoolToObjectConverter<bool>
    {
        public InverseBoolConverter() : base(false, true)
        {
        }
    }
}
