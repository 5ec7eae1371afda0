/*
 * Base layout that places a square image view, a narrow focus bar to its left, and an optional
 * battery indicator under that bar. All positions come from the constants below and from relative
 * constraints on the parent and on the image view, so the layout recomputes when the parent
 * resizes.
 */
using FipMobile.Ui.Controls;
using Xamarin.Forms;

namespace FipMobile.Ui.Views
{
    abstract class MainContent<TImageView, TFocusView> : RelativeLayout
        where TImageView : View
        where TFocusView : View
    {
        const int innerMargin = 5;
        const int outerMargin = 5;
        const int focusBarWidth = 20;
        const int batteryIndicatorWidth = focusBarWidth;
        const int batteryIndicatorHeight = 28;

        protected TImageView ImageView;
        protected TFocusView FocusView;
        protected BatteryLevelView BatteryLevelView;

        protected MainContent(TImageView imageView, TFocusView focusView, BatteryLevelView batteryLevelView)
        {
            ImageView = imageView;
            FocusView = focusView;
            BatteryLevelView = batteryLevelView;

            // X is 20 + 5 = 25. Because the ternary binds first, the size is the parent height in
            // landscape, otherwise parent width minus 25. A 700x400 parent gives 400x400, and a
            // 400x700 parent gives 375x375.
            Children.Add(ImageView,
                Constraint.Constant(0 + focusBarWidth + outerMargin),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => (parent.Width > parent.Height) ? parent.Height : parent.Width - ImageView.X),
                Constraint.RelativeToParent(parent => (parent.Width > parent.Height) ? parent.Height : parent.Width - ImageView.X));

            // The bar is 20 wide. When a battery indicator is present, it is 28 + 5 shorter than
            // the image, so a 375 image gives a 342 bar.
            Children.Add(FocusView,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.Constant(focusBarWidth),
                Constraint.RelativeToView(ImageView, (parent, relativeView) => relativeView.Height - ((BatteryLevelView == null) ? 0 : batteryIndicatorHeight + innerMargin)));

            if (BatteryLevelView != null)
            {
                // Sits 5 below the bar with the same X and width. With the numbers above it ends
                // at 342 + 5 + 28 = 375, level with the image bottom.
                Children.Add(BatteryLevelView,
                    Constraint.RelativeToView(FocusView, (parent, relativeView) => relativeView.X),
                    Constraint.RelativeToView(FocusView, (parent, relativeView) => relativeView.Y + relativeView.Height + innerMargin),
                    Constraint.RelativeToView(FocusView, (parent, relativeView) => relativeView.Width),
                    Constraint.Constant(batteryIndicatorHeight));
            }
        }
    }
}
