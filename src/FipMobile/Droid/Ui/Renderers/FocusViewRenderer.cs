/*
 * Draws a FocusView's focus level and type on a native AndroidFocusView. A new native view is made
 * for each attached element and set at once. After that, only a change of the PropertyUpdateCount
 * property triggers a redraw, and other property changes are ignored.
 */
using System.ComponentModel;
using Android.Content;
using Ralsanex.Mvvm;
using Xamarin.Forms.Platform.Android;
using FipMobile.Ui.Controls;
using FipMobile.Droid.Ui.Controls;

namespace FipMobile.Droid.Ui.Renderers
{
    class FocusViewRenderer : ViewRenderer<FocusView, AndroidFocusView>
    {
        public FocusViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FocusView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var droidView = new AndroidFocusView(RunningDevice.Current.GetAppContext<Context>());

                SetNativeControl(droidView);

                // -1 is passed in the second position, where LiveVideoFocusViewRenderer passes the
                // element's MaxFocusLevel.
                droidView.SetFocus(e.NewElement.FocusLevel, -1, e.NewElement.FocusType);
            }
            else
            {
                SetNativeControl(null);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Element == null || Control == null)
            {
                return;
            }

            // Exceptions from the native view are logged instead of reaching whoever raised the
            // property change.
            try
            {
                if (e.PropertyName == FocusView.PropertyUpdateCount.PropertyName)
                {
                    Control.SetFocus(Element.FocusLevel, -1, Element.FocusType);
                }
            }
            catch (System.Exception ex)
            {
                Log.LogException(this, ex);
            }
        }
    }
}
