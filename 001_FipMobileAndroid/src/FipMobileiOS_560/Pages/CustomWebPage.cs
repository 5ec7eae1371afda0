using System;
using FipMobile.Ui.Views;
using Xamarin.Forms;

namespace FipMobile.Ui.Pages
{
    public class CustomWebPage : ContentPage
    {
        private double _height;
        private double _width;
        private readonly Label _title;
        LocalHtmlWebView _webView;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (Math.Abs(width - _width) < 0.001 && Math.Abs(height - _height) < 0.001) return;
            _width = width;
            _height = height;
            Thickness shiftLandscape = new Thickness(0, Device.RuntimePlatform == Device.iOS ? 5 : 0, 0, 0);
            Thickness shift = new Thickness(0, Device.RuntimePlatform == Device.iOS ? 30 : 0, 0, 0);
            int landscapeHeight = 30;
            int portraitHeight = 42;

            if (Device.Idiom.Equals(TargetIdiom.Tablet))
            {
                shiftLandscape = shift;
                landscapeHeight = portraitHeight;
            }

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
