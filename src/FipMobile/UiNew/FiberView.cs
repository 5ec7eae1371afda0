/*
 * Lays out an image view beside an optional focus bar. The base RatioContentView places the image,
 * shifted right by the bar width plus spacing whenever the focus layout is visible. This class
 * adds the focus layout as a fixed-width column at the left edge that matches the content's
 * height. Measuring widens the requested size by the same offset so the bar is not clipped.
 */
using FipMobile.Ui.Controls;
using System;
using Xamarin.Forms;

namespace FipMobile.UiNew
{
  internal partial class FiberView<TFiberImageView> : RatioContentView
    where TFiberImageView : View
  {
    public const double FocusSpacing = 5;
    public const double FocusBarWidth = 20;

    public StackLayout FocusLayout { get; private set; }
    public TFiberImageView FiberImageView { get; private set; }

    public FiberView(TFiberImageView fiberImageView, FocusView focusView)
      : this(fiberImageView, focusView, 1, null)
    {
    }

    /// <summary>
    /// The X-offset lambda reads the focus layout's visibility each time layout runs, so toggling
    /// it shifts the image without rebuilding the view.
    /// </summary>
    protected FiberView(TFiberImageView fiberImageView, FocusView focusView, double ratioContent, StackLayout focusLayout, Func<RelativeLayout, double> imageWidthConstraint)
        : base(fiberImageView, ratioContent, parent => MyImageXConstraint(focusLayout), imageWidthConstraint)
    {
      focusView.HorizontalOptions = LayoutOptions.FillAndExpand;
      focusView.MinimumHeightRequest = 0;
      focusView.VerticalOptions = LayoutOptions.FillAndExpand;

      FocusLayout = focusLayout;
      FiberImageView = fiberImageView;

      AddFocusLayoutToChildren();
    }

    private void AddFocusLayoutToChildren()
    {
      // Removing it first keeps the focus layout from being added twice.
      if (Children.Contains(FocusLayout))
      {
        Children.Remove(FocusLayout);
      }

      Children.Add(FocusLayout,
                   Constraint.Constant(0),
                   Constraint.Constant(0),
                   Constraint.Constant(FocusBarWidth),
                   Constraint.RelativeToView(Content, (parent, view) => view.Height));
    }

    protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
    {
      var request = base.OnMeasure(widthConstraint, heightConstraint);
      return SizeRequestFix(request);
    }

    protected virtual SizeRequest SizeRequestFix(SizeRequest initialRequest)
    {
      // With the bar visible, a 300-wide request becomes 325 (20 for the bar plus 5 spacing). The
      // minimum size is left unchanged.
      var focusBarWidth = FocusLayout.IsVisible ? FocusBarWidth + FocusSpacing : 0;
      return new SizeRequest(new Size(initialRequest.Request.Width + focusBarWidth, initialRequest.Request.Height),
                             initialRequest.Minimum);
    }

    private static double MyImageXConstraint(StackLayout focusLayout)
    {
      if (!focusLayout.IsVisible)
      {
        return 0;
      }

      return FocusBarWidth + FocusSpacing;
    }
  }
}
