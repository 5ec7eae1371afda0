/*
 * Builds the shared tappable row behind each test info entry: an uppercase title bound to the view
 * model's title, the caller's content view below it, and an arrow image at the right bound to the
 * open-command visibility. When the binding context is a TestInfoEntryViewModel, the entry follows
 * its visibility and open-command changes on the main thread. Each such change rebuilds the tap
 * command, and each tap briefly flashes the background.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using FipApp.ViewModels;
using FipMobile.Ui;
using FipMobile.Ui.Utilities;
using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    internal class TestInfoEntry:StackLayout
    {
        /// <summary>
        /// TestIdentificationEntry searches for this same tag to remove the arrow.
        /// </summary>
        const string ExpandButonField = "ExpandButton";

        TestInfoEntryViewModel _viewModel;
        readonly TapGestureRecognizer _openPageGestureRecognizer;

        public TestInfoEntry(View view)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;

            // Holds the title-and-content column followed by the arrow, which sits at the end.
            var mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5)
            };

            var horizontalLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            // create the title label
            var label = new Label
            {
                TextColor = Styles.DORLEREXLightBlue,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
            };
            // The path is resolved against the entry's binding context, which the label inherits.
            label.SetBinding(Label.TextProperty, TestInfoEntryViewModel.PropertyTitle, BindingMode.Default, new StringValueConverter(StringValueConverter.ConversionType.ToUpper));

            view.VerticalOptions = LayoutOptions.FillAndExpand;
            view.HorizontalOptions = LayoutOptions.FillAndExpand;
            horizontalLayout.Children.Add(label);
            horizontalLayout.Children.Add(view);

            View button = new CachedImage
            {
                Source = ImageSource.FromFile("ic_menu_next_medium_dorlerex_light_blue.png"),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            button.ClassId = ExpandButonField;
            button.SetBinding(IsVisibleProperty, TestInfoEntryViewModel.PropertyOpenCommandVisible);

            mainLayout.Children.Add(horizontalLayout);
            mainLayout.Children.Add(button);
            Children.Add(mainLayout);

            // The recognizer sits on the whole entry, not on the arrow, so a tap anywhere in the
            // row runs the command that RefreshCommand assigns.
            _openPageGestureRecognizer = new TapGestureRecognizer();
            GestureRecognizers.Add(_openPageGestureRecognizer);
        }

        void SetVisibility(bool isVisible)
        {
            Device.BeginInvokeOnMainThread(() => IsVisible = isVisible);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // needed to be able to use tapped event on the main entry
            BackgroundColor = Color.Transparent;

            // Detaches from the previous model so its events no longer reach this entry.
            if (_viewModel != null)
                _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;

            _viewModel = BindingContext as TestInfoEntryViewModel;

            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
                SetVisibility(_viewModel.IsVisible);
            }
            else
            {
                // Without a matching view model the entry is hidden.
                SetVisibility(false);
            }

            // Runs in both branches so a null context also clears the tap command.
            RefreshCommand();
        }

        void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TestInfoEntryViewModel.PropertyIsVisible)
            {
                // The visibility is read from _viewModel when the posted action runs, not when the
                // event fires.
                Device.BeginInvokeOnMainThread(() => SetVisibility(_viewModel.IsVisible)); 
            }
            else if (e.PropertyName == TestInfoEntryViewModel.PropertyOpenCommandVisible)
            {
                Device.BeginInvokeOnMainThread(RefreshCommand);
            }
        }

        void RefreshCommand()
        {
            // the gesture recognizer needs to be refreshed if the button became visible, otherwise it doesn t work for some unknown reason
            if (_viewModel == null || _viewModel.OpenCommand == null)
            {
                _openPageGestureRecognizer.Command = null;
            }
            else
            {
                // A new wrapper with 2000 and OnCommandClick is built on every call, replacing the
                // previous one.
                _openPageGestureRecognizer.Command = new ClickViewCommand(_viewModel.OpenCommand, 2000, OnCommandClick);
            }
        }

        void OnCommandClick()
        {
            // Captures the colour before the highlight, then restores it after 200 ms through a
            // second posted action; a colour set within those 200 ms is overwritten by the
            // restore.
            Color previousBackgroundColor = BackgroundColor;
            Device.BeginInvokeOnMainThread(() => BackgroundColor = Styles.DORLEREXMediumBlue);

            Task.Delay(200).ContinueWith(
                p =>
                {
                    Device.BeginInvokeOnMainThread(() => BackgroundColor = previousBackgroundColor);
                }
                );
        }

        /// <summary>
        /// Gives subclasses such as TestNamingEntry a black, tail-truncated label to use as their
        /// content view.
        /// </summary>
        protected static Label CreateDefaultLabel()
        {
            return new Label
            {
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.TailTruncation,
            };
        }
    }
}
