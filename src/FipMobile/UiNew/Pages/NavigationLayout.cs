/*
 * Horizontal bar that holds a single segmented control bound to the given adapter, with padding
 * and sizing chosen by platform and device type: iOS gets extra vertical padding, tablets get a
 * fixed-width centred control, and Android phones stretch it across the bar.
 */
using FipMobile.Ui.Base;
using FipMobile.ViewModels.Ui;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    internal class NavigationLayout : StackLayout
    {
        private readonly SegmentedViewModelAdapter _viewModel;

        public NavigationLayout(SegmentedViewModelAdapter viewModel)
        {
            _viewModel = viewModel;
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    Padding = new Thickness(5);
                    break;
                case Device.iOS:
                    Padding = new Thickness(5, 10, 5, 10);
                    break;
                default:
                    Padding = new Thickness(5);
                    break;
            }

            var segmentedControl = new SegmentedControl
            {
                BindingContext = _viewModel,
                HorizontalOptions = LayoutOptions.CenterAndExpand, 
                VerticalOptions = LayoutOptions.Center
            };

            // The tablet check comes first, so an Android tablet gets the fixed 400 width rather
            // than the stretched layout.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                segmentedControl.WidthRequest = 400;
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                segmentedControl.HorizontalOptions = LayoutOptions.FillAndExpand;
            }

            Children.Add(segmentedControl);
        }
    }
}
