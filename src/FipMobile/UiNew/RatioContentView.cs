/*
 * Hosts one content view in a relative layout whose constraints are computed from the parent: an X
 * offset (default 0), Y at 0, a width, and a height equal to the width divided by the content
 * ratio. By default, the width fills the parent's width minus the X offset in portrait, and takes
 * the parent's height times the ratio in landscape. Activate and Deactivate only toggle the
 * Activated flag.
 */
using FipMobile.UiNew.Pages;
using FipMobile.ViewExtension;
using System;
using Xamarin.Forms;

namespace FipMobile.UiNew
{
  internal class RatioContentView : RelativeLayout, IActivableView
  {
    public const double DefaultContentRatio = 1;

    public RatioContentView(View content, double contentRatio = DefaultContentRatio, Func<RelativeLayout, double> imageXConstraint = null, Func<RelativeLayout, double> imageWidthConstraint = null)
    {
      Content = content;
      HorizontalOptions = LayoutOptions.FillAndExpand;
      VerticalOptions = LayoutOptions.FillAndExpand;
      ImageYConstraint = parent => 0;

      ImageXConstraint = imageXConstraint;
      if (ImageXConstraint == null)
      {
        ImageXConstraint = parent => 0;
      }

      // Example with ratio 1.5: in landscape on a 600-high parent, the width is 900 and the height
      // 600. In portrait on a 400-wide parent with no offset, it is 400 by about 267.
      DefaultImageWidthConstraint = parent =>
      {
        var maxWidth = parent.IsPortraitMode()
                         ? parent.Width - ImageXConstraint(parent)
                         : (parent.Height - ImageYConstraint(parent)) * contentRatio;

        return maxWidth;
      };

      ImageWidthConstraint = imageWidthConstraint;
      if (ImageWidthConstraint == null)
      {
        ImageWidthConstraint = DefaultImageWidthConstraint;
      }

      ImageHeightConstraint = parent => ImageWidthConstraint(parent) / contentRatio;

      Children.Add(Content, Constraint.RelativeToParent(ImageXConstraint),
                            Constraint.RelativeToParent(ImageYConstraint),
                            Constraint.RelativeToParent(ImageWidthConstraint),
                            Constraint.RelativeToParent(ImageHeightConstraint));
    }

    public Func<RelativeLayout, double> ImageXConstraint { get; private set; }
    public Func<RelativeLayout, double> ImageYConstraint { get; private set; }
    public Func<RelativeLayout, double> ImageWidthConstraint { get; private set; }
    public Func<RelativeLayout, double> ImageHeightConstraint { get; private set; }
    public Func<RelativeLayout, double> DefaultImageWidthConstraint { get; private set; }
    public View Content { get; private set; }
    public bool Activated { get; private set; }

    public virtual void Activate()
    {
      Activated = true;
    }

    public void Deactivate()
    {
      Activated = false;
    }
  }
}
