/*
 * Draws a LiveVideoFocusView's focus level against its maximum on a native AndroidFocusView. The
 * native view is created blank on attach. It is filled in only when the element raises a change of
 * FocusView.PropertyUpdateCount; other property changes are ignored, and native errors are logged.
 */
using System.ComponentModel;
using Android.Content;
using Ralsanex.Mvvm;
using Xamarin.Forms.Platform.Android;
using FipMobile.Ui.Controls;
using FipMobile.Droid.Ui.Controls;

namespace FipMobile.Droid.Ui.Renderers
{
    class LiveVideoFocusViewRenderer : ViewRenderer<LiveVideoFocusView, AndroidFocusView>
    {
        public LiveVideoFocusViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<LiveVideoFocusView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                // No initial SetFocus call is made here, so nothing is drawn until the first
                // PropertyUpdateCount change.
                SetNativeControl(new AndroidFocusView(RunningDevice.Current.GetAppContext<Context>()));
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

            try
            {
                if (e.PropertyName == FocusView.PropertyUpdateCount.PropertyName)
                {
                    // Unlike FocusViewRenderer, this passes the element's MaxFocusLevel.
                    Control.SetFocus(Element.FocusLevel, Element.MaxFocusLevel, Element.FocusType);
                }
            }
            catch (System.Exception ex)
            {
                Log.LogException(this, ex);
            }
        }
    }
}
