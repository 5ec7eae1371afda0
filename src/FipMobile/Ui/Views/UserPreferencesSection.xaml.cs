/*
 * Turns one section view model into a TableSection with one row per field, choosing a control by
 * field type. A SwitchButton gets a Switch and a Picker gets a Picker. Fields that are not the
 * string view model get a label bound to SecondText, and string fields get an Entry. Event
 * handlers copy changes both ways between the control and the field view model. The section's
 * Resetting flag is raised while a model value is pushed into a control, so the control's change
 * event does not write it back. There are two layouts: a fixed label width, or natural widths with
 * an extra note label and row refresh on picker changes. Callers collect the result through
 * GetTableSection.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using FipMobile.Files.UserPrefs;
using FipMobile.ViewModels;

namespace FipMobile.Ui.Views
{
    public class UserPreferencesSection
    {
        /// <summary>
        /// Built once in the constructor; GetTableSection returns this same instance on every call.
        /// </summary>
        private readonly TableSection _section;

        public UserPreferencesSection(UserPreferencesSectionViewModel userPreferencesSectionViewModel, bool isSmallScreenWidth)
        {
            _section = new TableSection(userPreferencesSectionViewModel.Name);

            // The fixed-width layout is used only when the section Width is nonzero and the screen
            // is not small; otherwise the else branch runs. A Width of -1 means the full display
            // width in device-independent units, and any other value is a percentage. Example:
            // 1080 px at density 3 gives 360 units, and a Width of 40 gives 360 / 100 * 40 = 144.
            if ((userPreferencesSectionViewModel.Width != 0) && (!isSmallScreenWidth))
            {
                double labelWidth = userPreferencesSectionViewModel.Width == -1
                    ? DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density
                    : DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / 100.0 * userPreferencesSectionViewModel.Width;
                // Each field becomes one row, in the order given by Fields.
                foreach (UserPreferencesFieldViewModel userPreferencesFieldViewModel in userPreferencesSectionViewModel.Fields)
                {
                    Label label = new Label
                    {
                        Text = userPreferencesFieldViewModel.Text,
                        TextColor = userPreferencesFieldViewModel.TextColor,
                        VerticalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        WidthRequest = labelWidth
                    };

                    View view;

                    if (userPreferencesFieldViewModel.Type == UserPreferencesFieldType.SwitchButton)
                    {
                        Switch switchy = new Switch
                        {
                            HorizontalOptions = LayoutOptions.End,
                            IsToggled = (bool)userPreferencesFieldViewModel.GetValue(UserPreferencesFieldViewModel<bool>.ValueProperty)
                        };

                        // Model-to-switch direction. Resetting is set around the assignment so the
                        // Toggled handler below skips writing the same value back. The flag
                        // belongs to the section, so it is shared by all of its fields.
                        userPreferencesFieldViewModel.PropertyChanged += (sender, eventArgs) =>
                        {
                            if (eventArgs.PropertyName.Equals(UserPreferencesFieldViewModel<bool>.ValueProperty.PropertyName))
                            {
                                userPreferencesSectionViewModel.Resetting = true;
                                switchy.IsToggled = (bool)userPreferencesFieldViewModel.GetValue(UserPreferencesFieldViewModel<bool>.ValueProperty);
                                userPreferencesSectionViewModel.Resetting = false;
                            }
                        };
                        // Switch-to-model direction: it writes the new state only when the change
                        // did not come from the model.
                        switchy.Toggled += (sender, eventArgs) =>
                        {
                            if (!userPreferencesSectionViewModel.Resetting)
                            {
                                userPreferencesFieldViewModel.SetValue(UserPreferencesFieldViewModel<bool>.ValueProperty, eventArgs.Value);
                            }
                        };

                        view = switchy;
                    }
                    else if (userPreferencesFieldViewModel.Type == UserPreferencesFieldType.Picker)
                    {
                        Picker picker = new Picker
                        {
                            HorizontalOptions = LayoutOptions.End
                        };
                        ((List<string>)userPreferencesFieldViewModel.Data).ForEach(picker.Items.Add);
                        // The stored value is an index into Data, which must be a List<string>.
                        // The items are added before the index is set so it falls within range.
                        // This runs before the change handler is attached, so it does not write
                        // back.
                        picker.SelectedIndex = (int)userPreferencesFieldViewModel.GetValue(UserPreferencesFieldViewModel<int>.ValueProperty);

                        picker.SelectedIndexChanged += (sender, eventArgs) =>
                        {
                            if (userPreferencesSectionViewModel.Resetting)
                            {
                                return;
                            }

                            // Skips writing while the picker has no items, so an empty list never
                            // stores its index into the model.
                            if (picker.Items.Count > 0)
                            {
                                userPreferencesFieldViewModel.SetValue(UserPreferencesFieldViewModel<int>.ValueProperty, picker.SelectedIndex);
                            }
                        };
                        userPreferencesFieldViewModel.PropertyChanged += (sender, eventArgs) =>
                        {
                            // When Data is replaced, the items are rebuilt from the new list, the
                            // first entry is selected and index 0 is stored in the model.
                            if (eventArgs.PropertyName.Equals(UserPreferencesFieldViewModel.DataProperty.PropertyName))
                            {
                                picker.Items.Clear();

                                foreach (string item in (List<string>)userPreferencesFieldViewModel.Data)
                                {
                                    picker.Items.Add(item);
                                }

                                picker.SelectedIndex = 0;

                                userPreferencesFieldViewModel.SetValue(UserPreferencesFieldViewModel<int>.ValueProperty, picker.SelectedIndex);
                            }
                            else if (eventArgs.PropertyName.Equals(UserPreferencesFieldViewModel<int>.ValueProperty.PropertyName))
                            {
                                // Resetting stops the SelectedIndexChanged handler above from
                                // echoing this model-driven index back into the model.
                                userPreferencesSectionViewModel.Resetting = true;
                                picker.SelectedIndex = (int)userPreferencesFieldViewModel.GetValue(UserPreferencesFieldViewModel<int>.ValueProperty);
                                userPreferencesSectionViewModel.Resetting = false;
                            }
                        };

                        view = picker;
                    }
                    else if (!(userPreferencesFieldViewModel is UserPreferencesFieldViewModel<string>))
                    {
                        // Non-string fields show read-only text through a binding to SecondText
                        // rather than an input control.
                        view = CreateSecondTextLabel(userPreferencesFieldViewModel);
                    }
                    else
                    {
                        Entry entry = new Entry
                        {
                            HorizontalTextAlignment = TextAlignment.End,
                            Text = (string)userPreferencesFieldViewModel.GetValue(UserPreferencesFieldViewModel<string>.ValueProperty)
                        };

                        // Every keystroke is written to the model. Only the entry-to-model
                        // direction is wired, so later model changes do not update the entry text.
                        entry.TextChanged += (sender, eventArgs) =>
                        {
                            userPreferencesFieldViewModel.SetValue(UserPreferencesFieldViewModel<string>.ValueProperty, eventArgs.NewTextValue);
                        };

                        view = entry;
                    }

                    // The label and control sit side by side, and UserPreferencesField then wraps
                    // them in the final cell layout chosen by the field's Type.
                    _section.Add(new UserPreferencesField(new StackLayout
                    {
                        Children = { label, view },
                        Orientation = StackOrientation.Horizontal
                    }, userPreferencesFieldViewModel));
                }
            }
            else
            {
                // Same controls as the branch above, but labels keep their natural width and each
                // row gets a note label after the control.
                foreach (UserPreferencesFieldViewModel userPreferencesFieldViewModel in userPreferencesSectionViewModel.Fields)
                {
                    Label label = new Label
                    {
                        Text = userPreferencesFieldViewModel.Text,
                        TextColor = userPreferencesFieldViewModel.TextColor,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    // The note label starts empty; on picker rows its visibility follows
                    // NoteVisible.
                    Label noteLabel = new Label
                    {
                        Text = string.Empty,
                        FontSize = 15,
                        TextColor = Color.Black,
                        VerticalTextAlignment = TextAlignment.Center
                    };

                    View view;
                    // Declared before the handlers so the picker handler can capture it. It stays
                    // null until the row is created at the end of the iteration, and because it is
                    // declared inside the loop, each handler captures its own row.
                    UserPreferencesField tableSection = null;

                    if (userPreferencesFieldViewModel.Type == UserPreferencesFieldType.SwitchButton)
                    {
                        Switch switchy = new Switch
                        {
                            HorizontalOptions = LayoutOptions.End,
                            IsToggled = (bool)userPreferencesFieldViewModel.GetValue(UserPreferencesFieldViewModel<bool>.ValueProperty)
                        };

                        userPreferencesFieldViewModel.PropertyChanged += (sender, eventArgs) =>
                        {
                            if (eventArgs.PropertyName.Equals(UserPreferencesFieldViewModel<bool>.ValueProperty.PropertyName))
                            {
                                userPreferencesSectionViewModel.Resetting = true;
                                switchy.IsToggled = (bool)userPreferencesFieldViewModel.GetValue(UserPreferencesFieldViewModel<bool>.ValueProperty);
                                userPreferencesSectionViewModel.Resetting = false;
                            }
                        };
                        switchy.Toggled += (sender, eventArgs) =>
                        {
                            if (!userPreferencesSectionViewModel.Resetting)
                            {
                                userPreferencesFieldViewModel.SetValue(UserPreferencesFieldViewModel<bool>.ValueProperty, eventArgs.Value);
                            }
                        };
                        view = switchy;
                    }
                    else if (userPreferencesFieldViewModel.Type == UserPreferencesFieldType.Picker)
                    {
                        Picker picker = new Picker
                        {
                            HorizontalOptions = LayoutOptions.End
                        };
                        ((List<string>)userPreferencesFieldViewModel.Data).ForEach(picker.Items.Add);
                        picker.SelectedIndex = (int)userPreferencesFieldViewModel.GetValue(UserPreferencesFieldViewModel<int>.ValueProperty);

                        picker.SelectedIndexChanged += (sender, eventArgs) =>
                        {
                            if (userPreferencesSectionViewModel.Resetting)
                            {
                                return;
                            }

                            if (picker.Items.Count > 0)
                            {
                                userPreferencesFieldViewModel.SetValue(UserPreferencesFieldViewModel<int>.ValueProperty, picker.SelectedIndex);
                            }
                        };
                        userPreferencesFieldViewModel.PropertyChanged += (sender, eventArgs) =>
                        {
                            // Runs on every property change of the field, not just Data or the
                            // value, so NoteVisible is reapplied each time.
                            noteLabel.IsVisible = userPreferencesFieldViewModel.NoteVisible;

                            if (eventArgs.PropertyName.Equals(UserPreferencesFieldViewModel.DataProperty.PropertyName))
                            {
                                picker.Items.Clear();

                                foreach (string item in (List<string>)userPreferencesFieldViewModel.Data)
                                {
                                    picker.Items.Add(item);
                                }

                                picker.SelectedIndex = 0;

                                userPreferencesFieldViewModel.SetValue(UserPreferencesFieldViewModel<int>.ValueProperty, picker.SelectedIndex);
                            }
                            else if (eventArgs.PropertyName.Equals(UserPreferencesFieldViewModel<int>.ValueProperty.PropertyName))
                            {
                                userPreferencesSectionViewModel.Resetting = true;
                                picker.SelectedIndex = (int)userPreferencesFieldViewModel.GetValue(UserPreferencesFieldViewModel<int>.ValueProperty);
                                userPreferencesSectionViewModel.Resetting = false;
                            }

                            // Removing the row and inserting it back at the same index makes the
                            // table lay it out again, picking up the new items or note visibility.
                            // Example: a row at index 2 is removed and reinserted at 2. The null
                            // check covers changes raised before the row exists.
                            if (tableSection != null)
                            {
                                int index = _section.IndexOf(tableSection);
                                _section.Remove(tableSection);
                                _section.Insert(index, tableSection);
                            }
                        };

                        view = picker;
                    }
                    else if (!(userPreferencesFieldViewModel is UserPreferencesFieldViewModel<string>))
                    {
                        view = CreateSecondTextLabel(userPreferencesFieldViewModel);
                    }
                    else
                    {
                        Entry entry = new Entry
                        {
                            HorizontalTextAlignment = TextAlignment.End,
                            Text = (string)userPreferencesFieldViewModel.GetValue(UserPreferencesFieldViewModel<string>.ValueProperty)
                        };

                        entry.TextChanged += (sender, eventArgs) =>
                        {
                            userPreferencesFieldViewModel.SetValue(UserPreferencesFieldViewModel<string>.ValueProperty, eventArgs.NewTextValue);
                        };

                        view = entry;
                    }

                    tableSection = new UserPreferencesField(new StackLayout
                    {
                        Children = { label, view, noteLabel},
                        Orientation = StackOrientation.Horizontal
                    }, userPreferencesFieldViewModel);
                    _section.Add(tableSection);
                }
            }
        }

        /// <summary>The label that shows a row's second text (a version, an address, a number).</summary>
        private static Label CreateSecondTextLabel(UserPreferencesFieldViewModel userPreferencesFieldViewModel)
        {
            // EndAndExpand pushes the second text to the right edge of the row.
            Label secondLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };

            // Binding, rather than a one-time copy, lets the label follow later changes to
            // SecondText.
            secondLabel.SetBinding(Label.TextProperty, new Binding(nameof(UserPreferencesFieldViewModel.SecondText), source: userPreferencesFieldViewModel));
            return secondLabel;
        }

        public TableSection GetTableSection() => _section;
    }
}
