/*
 * An AbsoluteLayout subclass that adds nothing beyond calling the base constructor.
 */
using Xamarin.Forms;

namespace FipMobile.Ui
{
    internal class CustomStackLayout : AbsoluteLayout
    {
        public CustomStackLayout() : base()
        {
        }
    }
}
