/*
 * Shows the continuity result text as one word-wrapped label. On a pass the text uses the pass
 * colour; otherwise it is light text on the fail colour.
 */
using Ralsanex.Fip.ViewModels.ViewModels;
using Xamarin.Forms;

namespace FipMobile.Ui.Views
{
  class ContinuityAnalysisView : AbsoluteLayout
  {
    protected StackLayout StackLayout { get; private set; }

    public ContinuityAnalysisView(ResultViewModel resultViewModel)
    {
      Padding = new Thickness(15, 8);
      VerticalOptions = LayoutOptions.FillAndExpand;

      var grid = new Grid()
      {
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand
      };

      var label = new Label
      {
        Text = resultViewModel.GetContinuity,
        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        LineBreakMode = LineBreakMode.WordWrap,
        TextColor = Styles.DarkColor
      };
      // Replaces the dark default colour in both branches.
      if (resultViewModel.IsContinuityPass)
      {
        label.TextColor = Styles.PassColor;
      }
      else
      {
        label.TextColor = Styles.LightColor;
        label.BackgroundColor = Styles.FailColor;
      }

      // The label goes in row 0, column 0 of the grid, which is this layout's only child.
      grid.Children.Add(label, 0, 0);
      Children.Add(grid);
    }
  }
}
