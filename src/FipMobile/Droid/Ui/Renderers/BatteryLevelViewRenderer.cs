/*
 * Mirrors a BatteryLevelView's level and recharging flag onto a native AndroidBatteryLevelView.
 * The native view is built when an element is first attached and is seeded with the element's
 * current values. After that, any property change on the element pushes both values again,
 * whatever property changed.
 */
using System.ComponentModel;
using Android.Content;
using Ralsanex.Mvvm;
using Xamarin.Forms.Platform.Android;
using FipMobile.Ui.Controls;
using FipMobile.Droid.Ui.Controls;

namespace FipMobile.Droid.Ui.Renderers
{
    class BatteryLevelViewRenderer : ViewRenderer<BatteryLevelView, AndroidBatteryLevelView>
    {
        public BatteryLevelViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BatteryLevelView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null) // Changing
            {
                SetNativeControl(null);
            }

            // No old element means this is the first attach, so the native view is created from
            // the application context supplied by RunningDevice rather than from the renderer's
            // context.
            if (e.OldElement == null) // Create
            {
                SetNativeControl(new AndroidBatteryLevelView(RunningDevice.Current.GetAppContext<Context>()));
                if (e.NewElement != null)
                {
                    Control.SetBatteryLevel(e.NewElement.BatteryLevel, e.NewElement.BatteryRecharging);
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Element == null || Control == null)
            {
                return;
            }

            Control.SetBatteryLevel(Element.BatteryLevel, Element.BatteryRecharging);
        }
    }
}
