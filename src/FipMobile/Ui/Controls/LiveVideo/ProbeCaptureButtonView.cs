/*
 * Frame holding two stacked image buttons, disconnect above capture. Each button takes its binding
 * context from a ProbeViewModel command property. The frame is white with alpha 120 out of 255,
 * which makes it roughly half transparent. The nested CaptureButton shows feedback when clicked:
 * it swaps to its second image, then about 100 ms later restores the first image on the main
 * thread. It also shows the second image whenever the button is disabled.
 */
using System.Threading.Tasks;
using FipMobile.UiNew.Pages;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.LiveVideo
{
    internal class ProbeCaptureButtonView : Frame
    {
        private const string CaptureButtonImage = "capture.png";
        private const string CaptureButtonImagePressed = "capturePressed.png";
        private const string DisconnectButtonImage = "stop.png";
        private const string DisconnectButtonImagePressed = "capturePressed.png";

        public ProbeCaptureButtonView()
        {
            BackgroundColor = Color.FromRgba(255, 255, 255, 120);
            Padding = new Thickness(0);
            HasShadow = true;

            // Its second image is the same pressed image that the capture button uses.
            ThreadSafeButton disconnectButton = new CaptureButton(DisconnectButtonImage, CaptureButtonImagePressed);
            disconnectButton.SetBinding(BindingContextProperty, ProbeViewModel.PropertyDisconnectCommand);

            ThreadSafeButton captureButton = new CaptureButton(CaptureButtonImage, CaptureButtonImagePressed);
            captureButton.SetBinding(BindingContextProperty, ProbeViewModel.PropertyCaptureCommand);

            // The Children order sets the vertical order: disconnect on top, capture below.
            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical, Spacing = 1, Children = {disconnectButton, captureButton},
            };
        }

        private class CaptureButton : ThreadSafeButton
        {
            private readonly string _enabledImage;
            private readonly string _disabledImage;

            /// <summary>
            /// The second image does two jobs, as the pressed flash and as the disabled look.
            /// </summary>
            public CaptureButton(string enabledImage, string disabledImage)
            {
                _enabledImage = enabledImage;
                _disabledImage = disabledImage;
                // Sets the starting image from the current enabled state, because SetIsEnabled
                // only runs on later changes.
                ImageSource = IsEnabled ? _enabledImage : _disabledImage;
                Clicked += OnClicked;
            }

            private async void OnClicked(object sender, System.EventArgs eventArgs)
            {
                if (IsEnabled)
                {
                    ImageSource = _disabledImage;

                    // The restore is posted to the main thread, because the continuation after the
                    // delay may run on a pool thread.
                    await Task.Delay(100).ContinueWith(task =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ImageSource = _enabledImage;
                        });
                    });
                }
            }

            protected override void SetIsEnabled(bool isEnabled)
            {
                // Sets the image before calling the base, so the picture matches the new state by
                // the time the base applies it.
                ImageSource = isEnabled ? _enabledImage : _disabledImage;
                base.SetIsEnabled(isEnabled);
            }
        }
    }
}
