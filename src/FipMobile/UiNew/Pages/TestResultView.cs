/*
 * Displays a test's verdict and polarity result inside the shared entry layout. The nested stack
 * holds a coloured verdict bar with an icon and bold text, above a polarity label. It listens to
 * its TestResultViewModel and redraws on the main thread only when the update-count property
 * changes; other notifications from the model leave the display as it is.
 */
using System;
using System.ComponentModel;
using FipApp.ViewModels;
using FipMobile.Ui;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Resources.Properties;
using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    internal class TestResultEntry : TestInfoEntry
    {
        public TestResultEntry()
            : base(new ResultImage())
        {
            
        }

        /// <summary>
        /// Every part is input transparent so taps pass through to the entry's own tap recognizer.
        /// </summary>
        class ResultImage : StackLayout
        {
            readonly Image _verdictImage;
            readonly Label _verdictLabel;
            readonly Label _polarityLabel;
            readonly StackLayout _verdictLayout;

            TestResultViewModel _viewModel;

            public ResultImage()
            {
                Orientation = StackOrientation.Vertical;
                HorizontalOptions = LayoutOptions.FillAndExpand;
                InputTransparent = true;

                _verdictLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    InputTransparent = true
                };
                _verdictImage = new Image
                {
                    WidthRequest = 22,
                    HeightRequest = 22,
                };
                _verdictLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.Center,
                    InputTransparent = true
                };
                _verdictLayout.Children.Add(_verdictImage);
                _verdictLayout.Children.Add(_verdictLabel);

                _polarityLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Styles.DarkColor,
                    VerticalTextAlignment = TextAlignment.Center,
                    InputTransparent = true
                };

                Children.Add(_verdictLayout);
                Children.Add(_polarityLabel);
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();

                if (_viewModel != null)
                    _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;

                // The display is not redrawn here; it changes only when the model next reports an
                // update-count change.
                _viewModel = BindingContext as TestResultViewModel;
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
                }
            }

            void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == TestResultViewModel.PropertyUpdateCount)
                {
                    Device.BeginInvokeOnMainThread(UpdateResult);
                }
            }

            void UpdateResult()
            {
                // These defaults apply when there is no view model: NotDone hides the verdict bar,
                // and the polarity label is hidden below.
                var verdict = Verdict.NotDone;
                var verdictString = string.Empty;
                if (_viewModel != null)
                {
                    verdict = _viewModel.Verdict;
                    verdictString = _viewModel.Verdict.AsString();
                    _polarityLabel.IsVisible = _viewModel.PolarityResultVisible;
                    _polarityLabel.Text = _viewModel.PolarityText;
                }
                else
                {
                    _polarityLabel.IsVisible = false;
                }

                

                // The text is set before the switch, so it is updated even when the bar is then
                // hidden.
                _verdictLabel.Text = verdictString;

                // NotDone and Stopped hide the bar and clear the icon; Pass and Fail show it with
                // their colour and white icon. Any other value throws, and since UpdateResult runs
                // through BeginInvokeOnMainThread the exception is raised on the main thread.
                switch (verdict)
                {
                    case Verdict.NotDone:
                    case Verdict.Stopped:
                        _verdictLayout.IsVisible = false;
                        _verdictImage.Source = null;
                        break;
                    case Verdict.Pass:
                        _verdictLayout.IsVisible = true;
                        _verdictLayout.BackgroundColor = Styles.PassColor;
                        _verdictImage.Source = ImageSource.FromFile("ic_menu_pass_white.png");
                        break;
                    case Verdict.Fail:
                        _verdictLayout.IsVisible = true;
                        _verdictLayout.BackgroundColor = Styles.FailColor;
                        _verdictImage.Source = ImageSource.FromFile("ic_menu_fail_white.png");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
