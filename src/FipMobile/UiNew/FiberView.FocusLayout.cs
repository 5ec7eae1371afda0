using FipMobile.Ui.Controls;
using System;
using Xamarin.Forms;

namespace FipMobile.UiNew
{
  internal partial class FiberView<TFiberImageView>
  {
    /// <summary>
    /// Builds the focus bar from the focus view itself, so callers supply only the focus view.
    /// </summary>
    protected FiberView(TFiberImageView fiberImageView, FocusView focusView, double ratioContent, Func<RelativeLayout, double> imageWidthConstraint)
      : this(fiberImageView, focusView, ratioContent, CreateFocusLayout(focusView), imageWidthConstraint)
    {
    }

    /// <summary>
    /// The focus bar beside the fiber image: the focus view on top, other indicators (battery) added below it.
    /// </summary>
    private static StackLayout CreateFocusLayout(FocusView focusView)
    {
      var focusLayout = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        Spacing = FocusSpacing,
        WidthRequest = FocusBarWidth,
        VerticalOptions = LayoutOptions.FillAndExpand
      };

      // The focus view is added first, so anything appended later sits below it.
      focusLayout.Children.Add(focusView);
      return focusLayout;
    }
  }
}
