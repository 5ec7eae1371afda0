/*
 * Connects a MeasureImageView element to an AndroidZoomableImage native view. The native view is
 * created when an element attaches with no previous element, and each element property change
 * passes the element to RefreshControl.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using FipMobile.Droid.Ui.Controls;
using FipMobile.Ui.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace FipMobile.Droid.Ui.Renderers
{
    class ZoomableImageRenderer: ViewRenderer<MeasureImageView, AndroidZoomableImage>
    {
        public ZoomableImageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MeasureImageView> e)
        {
            base.OnElementChanged(e);

            // Both checks can run: detaching clears the control, an initial attach creates one,
            // and replacing one element with another keeps the existing control.
            if (e.NewElement == null)
            {
                SetNativeControl(null);
            }
            if (e.OldElement == null)
            {
                SetNativeControl(new AndroidZoomableImage(Context));
            }

        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Element == null || Control == null)
            {
                return;
            }

            // Runs on every property change; RefreshControl returns early when the image reference
            // is unchanged.
            Control.RefreshControl(Element);
        }
    }
}
