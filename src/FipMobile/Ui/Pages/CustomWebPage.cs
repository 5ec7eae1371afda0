/*
 * A page showing local HTML in a LocalHtmlWebView, optionally above a bold title label and No/Yes
 * buttons. The buttons call the virtual OnDeclinePressed and OnAcceptPressed hooks, which are
 * empty here for subclasses to fill. Each new size sets the top padding and title height from the
 * orientation, platform and device idiom.
 */
using System;
using FipMobile.Ui.Views;
using Xamarin.Forms;

namespace FipMobile.Ui.Pages
{
    public class CustomWebPage : ContentPage
    {
        /// <summary>
        /// The last size handled, starting at 0, so the first allocation is always applied.
        /// </summary>
        private double _height;
        private double _width;
        private readonly Label _title;
        LocalHtmlWebView _webView;

        public CustomWebPage(string title, string pageUri, bool hasAcceptButtons)
        {
            Title = title;
            var layout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };

            // Without a title, _title stays null and OnSizeAllocated skips the height change.
            if (!string.IsNullOrEmpty(title))
            {
                _title = new Label
                {
                    Text = title,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };
                layout.Children.Add(_title);
            }

            _webView = new LocalHtmlWebView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            _webView.SetSource(pageUri);
            layout.Children.Add(_webView);

            if (hasAcceptButtons)
            {
                var declineButton = new Button { Text = Ralsanex.Fip.Resources.Properties.Fip.Resources.General_No, HorizontalOptions = LayoutOptions.FillAndExpand };
                declineButton.Clicked += OnDeclineButtonPressed;
                var acceptButton = new Button { Text = Ralsanex.Fip.Resources.Properties.Fip.Resources.General_Yes, HorizontalOptions = LayoutOptions.FillAndExpand };
                acceptButton.Clicked += OnAcceptButtonPressed;
                // Decline is placed left of accept and both share the width.
                layout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { declineButton, acceptButton } });
            }

            Content = layout;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Repeated allocations of the same size, within 0.001, are ignored.
            if (Math.Abs(width - _width) < 0.001 && Math.Abs(height - _height) < 0.001) return;
            _width = width;
            _height = height;
            // The top offsets apply on iOS only; other platforms get 0.
            Thickness shiftLandscape = new Thickness(0, Device.RuntimePlatform == Device.iOS ? 5 : 0, 0, 0);
            Thickness shift = new Thickness(0, Device.RuntimePlatform == Device.iOS ? 30 : 0, 0, 0);
            int landscapeHeight = 30;
            int portraitHeight = 42;

            // A tablet uses the portrait values in landscape too.
            if (Device.Idiom.Equals(TargetIdiom.Tablet))
            {
                shiftLandscape = shift;
                landscapeHeight = portraitHeight;
            }

            // A width greater than height counts as landscape, and a square counts as portrait. An
            // iOS phone at 800 by 400 gets top padding 5 and title height 30; an iOS tablet at
            // 1024 by 768 gets 30 and 42.
            Padding = width > height ? shiftLandscape : shift;
            if (_title != null)
                _title.HeightRequest = width > height ? landscapeHeight : portraitHeight;
        }

        protected virtual void OnAcceptPressed()
        {
        }

        protected virtual void OnDeclinePressed()
        {
        }

        private void OnAcceptButtonPressed(object sender, EventArgs eventArgs)
        {
            OnAcceptPressed();
        }

        private void OnDeclineButtonPressed(object sender, EventArgs eventArgs)
        {
            OnDeclinePressed();
        }
    }
}
