/*
 * Shows the polarity results in a single-line, tail-truncated label coloured by a nullable
 * pass/fail verdict. A pass uses the pass colour, a fail uses light text on the fail colour, and
 * no verdict leaves the dark default.
 */
using Ralsanex.Fip.ViewModels.ViewModels;
using Xamarin.Forms;

namespace FipMobile.Ui.Views
{
  class PolarityAnalysisView : AbsoluteLayout
  {
    protected StackLayout StackLayout { get; private set; }
    public PolarityAnalysisView(ResultViewModel resultViewModel)
    {
      Padding = new Thickness(0, 0);
      VerticalOptions = LayoutOptions.StartAndExpand;

      // VerticalOptions is still StartAndExpand here, so that is the value copied before the
      // reassignment below.
      StackLayout = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        VerticalOptions = this.VerticalOptions,
        Padding = new Thickness(15, 8)
      };
      // The layout itself ends up FillAndExpand.
      VerticalOptions = LayoutOptions.FillAndExpand;
      var grid = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand,
        Padding = new Thickness(15, 8)
      };

      var label = new Label
      {
        Text = resultViewModel.GetPolarityResults(),
        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        LineBreakMode = LineBreakMode.TailTruncation,
        TextColor = Styles.DarkColor
      };

      // A null verdict skips both branches and keeps the dark text.
      if (resultViewModel.GetPolarityPassFailResult().HasValue)
      {
        if (resultViewModel.GetPolarityPassFailResult().Value)
        {
          label.TextColor = Styles.PassColor;
        }
        else
        {
          label.TextColor = Styles.LightColor;
          label.BackgroundColor = Styles.FailColor;
        }
      }

      grid.Children.Add(label);
      Children.Add(grid);
    }
  }
}
