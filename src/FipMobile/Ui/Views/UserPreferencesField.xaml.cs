/*
 * Wraps a prepared view in a table cell and picks its layout and tap behaviour from the field's
 * Type. Plain and label types get a padded vertical stack, and header rows are tinted. Command
 * types get a horizontal stack with a trailing arrow image and a tap command taken from the
 * field's value. URI types open the field's string value when tapped. All other types put the
 * field's text in a label above the view. Each branch builds a stack and assigns it to View once.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FipMobile.Files.UserPrefs;
using FipMobile.ViewModels;

namespace FipMobile.Ui.Views
{
    public class UserPreferencesField : ViewCell
    {
        /// <summary>
        /// The view passed in is the control built by the caller. Besides Type, the constructor
        /// reads only the stored value, and that only for command and URI types, plus Text and
        /// TextColor in the fallback branch.
        /// </summary>
        public UserPreferencesField(View view, UserPreferencesFieldViewModel userPreferencesFieldViewModel)
        {
            if (userPreferencesFieldViewModel.Type == UserPreferencesFieldType.Default || userPreferencesFieldViewModel.Type == UserPreferencesFieldType.DoubleLabel || userPreferencesFieldViewModel.Type == UserPreferencesFieldType.DoubleLabelCommandVersion || userPreferencesFieldViewModel.Type == UserPreferencesFieldType.HeaderLabel || userPreferencesFieldViewModel.Type == UserPreferencesFieldType.Label)
            {
                Color backgroundColor = Color.Transparent;

                if (userPreferencesFieldViewModel.Type == UserPreferencesFieldType.HeaderLabel)
                {
                    // Header rows get a light grey at alpha 25 of 255 so they stand apart; every
                    // other type here stays transparent.
                    backgroundColor = Color.FromRgba(147, 149, 152, 25);
                }

                StackLayout stackLayout = new StackLayout
                {
                    BackgroundColor = backgroundColor,
                    Children = { view },
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(15, 12, 15, 12),
                    Spacing = 0
                };

                // This type keeps the vertical label layout but is still tappable. The stored
                // value is cast to Command, so for this type it must hold a Command or the cast
                // throws.
                if (userPreferencesFieldViewModel.Type == UserPreferencesFieldType.DoubleLabelCommandVersion)
                {
                    Command command = (Command)userPreferencesFieldViewModel.GetValue(UserPreferencesFieldViewModel<Command>.ValueProperty);

                    stackLayout.GestureRecognizers.Add(new TapGestureRecognizer { Command = command });
                }

                View = stackLayout;
            }
            else if (userPreferencesFieldViewModel.Type == UserPreferencesFieldType.Command || userPreferencesFieldViewModel.Type == UserPreferencesFieldType.DoubleLabelCommand || userPreferencesFieldViewModel.Type == UserPreferencesFieldType.DoubleLabelCommandPhone)
            {
                var nextImage = new Image
                {
                    HorizontalOptions = LayoutOptions.End,
                    Source = "ic_menu_next_medium_dorlerex_light_blue",
                    VerticalOptions = LayoutOptions.Center
                };

                // Filling and expanding the view pushes the arrow image to the right edge of the
                // horizontal stack.
                view.HorizontalOptions = LayoutOptions.FillAndExpand;
                view.VerticalOptions = LayoutOptions.Center;

                var stackLayout = new StackLayout
                {
                    Children = { view, nextImage },
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(15, 5, 5, 5),
                    Spacing = 0
                };

                // Only on iOS tablets does DoubleLabelCommandPhone swap to a vertical stack
                // without the arrow. Phones and other platforms keep the horizontal layout. The
                // tap command below is attached to whichever stack was chosen.
                if (userPreferencesFieldViewModel.Type.Equals(UserPreferencesFieldType.DoubleLabelCommandPhone) && Device.RuntimePlatform == "iOS")
                {
                    if (Device.Idiom.Equals(TargetIdiom.Tablet))
                    {
                        stackLayout = new StackLayout
                        {
                            Children = { view },
                            Orientation = StackOrientation.Vertical,
                            Padding = new Thickness(15, 12, 15, 12),
                            Spacing = 0
                        };
                    }
                }

                Command command = (Command)userPreferencesFieldViewModel.GetValue(UserPreferencesFieldViewModel<Command>.ValueProperty);

                stackLayout.GestureRecognizers.Add(new TapGestureRecognizer { Command = command });

                View = stackLayout;
            }
            else if (userPreferencesFieldViewModel.Type == UserPreferencesFieldType.DoubleLabelUri || userPreferencesFieldViewModel.Type == UserPreferencesFieldType.Uri) // double label Uri
            {
                var nextImage = new Image
                {
                    HorizontalOptions = LayoutOptions.End,
                    Source = "ic_menu_next_medium_dorlerex_light_blue",
                    VerticalOptions = LayoutOptions.Center
                };

                view.HorizontalOptions = LayoutOptions.FillAndExpand;
                view.VerticalOptions = LayoutOptions.Center;

                var stackLayout = new StackLayout
                {
                    Children = { view, nextImage },
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(15, 5, 5, 5),
                    Spacing = 5
                };

                // The URI string is read when the row is tapped, not when it is built, so a value
                // changed afterwards is the one opened. A null or malformed string makes the Uri
                // constructor throw at tap time.
                stackLayout.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        Xamarin.Essentials.Launcher.OpenAsync(new Uri((string)userPreferencesFieldViewModel.GetValue(UserPreferencesFieldViewModel<string>.ValueProperty)));
                    })
                });

                View = stackLayout;
            }
            else
            {
                // Fallback for the remaining types: the field's own text sits above the view, with
                // 12 units between them.
                var label = new Label
                {
                    Text = userPreferencesFieldViewModel.Text,
                    TextColor = userPreferencesFieldViewModel.TextColor
                };

                var stackLayout = new StackLayout
                {
                    Children = { label, view},
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(15, 12, 15, 12),
                    Spacing = 12
                };

                View = stackLayout;
            }
        }
    }
}
