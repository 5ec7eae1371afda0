/*
 * Draws a black overlay at 75% opacity that centres a running white activity indicator above a
 * white instruction label, whose text is exposed through Text. Because the overlay is input
 * transparent, touches pass through to the views beneath it.
 */
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
    public class ProgressOverlayView : AbsoluteLayout
    {
        private Label _instructionLabel;
        private ActivityIndicator _activityIndicator;

        public string Text
        {
            get => _instructionLabel.Text;
            set => _instructionLabel.Text = value;
        }

        public ProgressOverlayView()
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.75);
            InputTransparent = true;

            _instructionLabel = new Label()
            {
                TextColor = Color.White,
                Margin = new Thickness(5),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
                VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
            };

            _activityIndicator = new ActivityIndicator()
            {
                IsRunning = true,
                Color = Color.White
            };

            var progressContainerView = new StackLayout()
            {
                HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                Spacing = 15
            };

            progressContainerView.Children.Add(_activityIndicator);
            progressContainerView.Children.Add(_instructionLabel);
            // The stack fills the layout through proportional bounds centred at (0.5, 0.5). Its
            // CenterAndExpand options then centre the indicator and label within it.
            Children.Add(progressContainerView, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);
        }
    }
}
