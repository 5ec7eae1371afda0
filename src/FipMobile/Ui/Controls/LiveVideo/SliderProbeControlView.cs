/*
 * Renders a probe level slider from 0 to 100 between a low image and a high image. It is bound to
 * the Value, Enabled and Visible properties of the command in its binding context.
 */
using Ralsanex.Fip.ViewModels.Commands;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.LiveVideo
{
  class SliderProbeControlView : StackLayout
  {
    readonly Slider _sliderControl;
    

    /// <summary>
    /// This value is read when each view is built, so changing it affects only views created
    /// afterwards.
    /// </summary>
    public static int SliderMargin = 15;

    public SliderProbeControlView(string lowImageFilePath, string highImageFilePath, int heightRequest)
    {
      Orientation = StackOrientation.Horizontal;
      Padding = new Thickness(SliderMargin, 0, SliderMargin, 0);
      HeightRequest = heightRequest;

      var lowLevelImage = new Image { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, Source = ImageSource.FromFile(lowImageFilePath) };
      Children.Add(lowLevelImage);

      _sliderControl = new Slider { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Minimum = 0, Maximum = 100 };
      // IsEnabledProperty is the shared VisualElement property; it is bound here on the slider
      // alone, so only the slider follows Enabled.
      _sliderControl.SetBinding(IsEnabledProperty, ValidStateCommand.PropertyEnabled);
      _sliderControl.SetBinding(Slider.ValueProperty, FipAutoCommand.PropertyValue);
      Children.Add(_sliderControl);

      var highLevelImage = new Image { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, Source = ImageSource.FromFile(highImageFilePath) };
      Children.Add(highLevelImage);

      SetBinding(IsVisibleProperty, FipAutoCommand.PropertyVisible);
    }
  }
}
