/*
 * Builds the brightness section of the probe controls as a vertical stack of two controls. The
 * first is an automatic-brightness control with three images. The second is a slider between a
 * low-scale image and a high-scale image. Each control takes its binding context from a command
 * property of the BrightnessViewModel inherited from this view.
 */
using System.Collections.Generic;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.LiveVideo
{
    internal class BrightnessView : StackLayout
    {
        public BrightnessView()
        {
            Orientation = StackOrientation.Vertical;
            Spacing = 5;
            // Images keyed 0 disabled, 1 off, 2 on, the same scheme that ProbeControlsView uses
            // for its switches.
            var cycleImages = new Dictionary<int, string>
            {
                {0, "autoBrightnessDisabled.png"},
                {1, "autoBrightnessOff.png"},
                {2, "autoBrightnessOn.png"}
            };

            // 50 matches the ProbeControlsView.ControlHeightRequest that the other probe controls
            // pass.
            var autoBrightnessControl = new ProbeControlView(cycleImages, 50);
            Children.Add(autoBrightnessControl);
            autoBrightnessControl.SetBinding(BindingContextProperty,
                BrightnessViewModel.PropertyAutoBrightnessCommand);

            var brightnessControl = new SliderProbeControlView("brightnessScaleLow.png", "brightnessScaleHigh.png", 50);
            brightnessControl.SetBinding(BindingContextProperty,
                BrightnessViewModel.PropertyChangeBrightnessCommand);
            Children.Add(brightnessControl);
        }
    }
}
