/*
 * Builds the stock Android switch but sets both its on and off labels to five spaces, so no
 * visible text appears in either state.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

namespace FipMobile.Droid.Ui.Renderers
{
    class MySwitchRenderer : SwitchRenderer
    {
        public MySwitchRenderer(Context context) : base(context)
        {

        }

        protected override Switch CreateNativeControl()
        {
            var s = base.CreateNativeControl();

            var whiteSpace = "     ";
            s.TextOn = whiteSpace;
            s.TextOff = whiteSpace;

            return s;
        }
    }
}
