/*
 * Shows a test result area that holds either the measurement image view or a faded "no result"
 * placeholder, depending on whether the view model reports results as available. The choice is
 * made in ChangeControlsVisibility, which runs in the constructor, on activation and whenever the
 * view model raises a change of its current image. The focus panel from the base view is shown
 * only alongside the measurement image.
 */
using FipMobile.Ui.Controls;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    internal class MeasureView : FiberView<ContentView>
    {
        /// <summary>
        /// Kept to read AreTestResultAvailable each time the content is switched.
        /// </summary>
        private readonly Ralsanex.Fip.ViewModels.ViewModels.Tests.TestDisplayViewModel _viewModel;
        /// <summary>
        /// Both candidate contents are built once here and swapped in and out of
        /// FiberImageView.Content, so switching never rebuilds them.
        /// </summary>
        private readonly MeasureImageView _measureView;
        private readonly UnavailableTest _unavailableTestResult;

        public MeasureView(ViewFactory viewFactory,
            Ralsanex.Fip.ViewModels.ViewModels.Tests.TestDisplayViewModel viewModel) : base(CreateContentViewImage(), viewFactory.GetView<FocusView>())
        {
            _viewModel = viewModel;
            BindingContext = viewModel;

            _measureView = viewFactory.GetView<MeasureImageView>();
            _measureView.HorizontalOptions = LayoutOptions.FillAndExpand;
            _measureView.VerticalOptions = LayoutOptions.FillAndExpand;

            _unavailableTestResult = new UnavailableTest
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            // Does nothing unless the view is already activated; Activate calls it again so the
            // content matches the view model once the view is live.
            ChangeControlsVisibility();

            viewModel.PropertyChanged += ViewModelOnPropertyChanged;
        }

        private static ContentView CreateContentViewImage()
        {
            var result = new ContentView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0)
            };

            return result;
        }

        /// <summary>
        /// Only changes of the current image trigger a switch; other property changes are ignored.
        /// </summary>
        private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Ralsanex.Fip.ViewModels.ViewModels.Tests.TestDisplayViewModel.PropertyCurrentImage)
            {
                // Queued on the UI thread so Content and IsVisible are changed there, whatever
                // thread raised the event.
                Device.BeginInvokeOnMainThread(ChangeControlsVisibility);
            }
        }

        public override void Activate()
        {
            base.Activate();
            // Runs after base.Activate so that the Activated check inside passes.
            ChangeControlsVisibility();
        }

        private void ChangeControlsVisibility()
        {
            // While inactive, the content is left as it was and is refreshed on the next Activate.
            if (!Activated)
            {
                return;
            }

            if (_viewModel.AreTestResultAvailable)
            {
                FiberImageView.Content = _measureView;
                FocusLayout.IsVisible = true;
            }
            else
            {
                FiberImageView.Content = _unavailableTestResult;
                FocusLayout.IsVisible = false;
            }
        }

        /// <summary>
        /// Placeholder laid out in one column: a star row takes the remaining height for the image,
        /// and two auto rows size to the title and description.
        /// </summary>
        private class UnavailableTest : Grid
        {
            public UnavailableTest()
            {
                    RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                    RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    // VerticalOptions End pushes the image to the bottom of its star row so it
                    // sits just above the title, while the labels use Start to stack right under
                    // it.
                    Image image = new Image
                    {
                        Aspect = Aspect.AspectFit,
                        Source = ImageSource.FromFile("NoResultToDisplay.png"),
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.End
                    };

                    Label title = new Label
                    {
                        Text = Ralsanex.Fip.Resources.Properties.Fip.Resources.NoResultTitle,
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Start,
                        Opacity = 0.5,
                        TextColor = Ui.Styles.DORLEREXGray
                    };

                    Label description = new Label
                    {
                        Text = Ralsanex.Fip.Resources.Properties.Fip.Resources.NoResultDescription,
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Start,
                        Opacity = 0.5,
                        TextColor = Ui.Styles.DORLEREXGray
                    };

                    Children.Add(image, 0, 0);
                    Children.Add(title, 0, 1);
                    Children.Add(description, 0, 2);
            }
        }
    }
}
