/*
 * Edits one numeric increment property as a label plus either a picker or a numeric entry, chosen
 * by PickerDisplay. The picker offers MaxValue options, the n-th made of n "#" characters, and a
 * choice is stored as a one-based value string. Entry text is pushed to the view model when focus
 * leaves and is then replaced by the value the model holds. Changes to the model's Value update
 * the entry except during that write-back. Handlers exist only between Enter and Leave, which the
 * owner calls in pairs.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.Increment
{
    public class IncrementPropertyView : StackLayout
    {
        private readonly IncrementPropertyViewModel _viewModel;
        private readonly Entry _entry;
        private readonly Picker _picker;
        private bool _changingEntry;

        public IncrementPropertyView(IncrementPropertyViewModel viewModel)
        {
            BindingContext = _viewModel = viewModel;
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            var propertyNameLabel = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Text = _viewModel.Label };
            Children.Add(propertyNameLabel);

            if (viewModel.PickerDisplay)
            {                
                _picker = new Picker { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand, IsEnabled = viewModel.Enabled, WidthRequest = 50 };
                var labelSyntax = string.Empty;
                // MaxValue 3 gives the items "#", "##" and "###"; a MaxValue of 0 or less gives an
                // empty picker.
                for (int i = 0; i < viewModel.MaxValue; i++)
                {
                    labelSyntax += "#";
                    _picker.Items.Add(labelSyntax);
                }

                // IntValue 2 selects index 1 ("##"). This is set before Enter attaches the
                // handler, so it does not write the value back.
                _picker.SelectedIndex = viewModel.IntValue - 1;
                Children.Add(_picker);
            }
            else
            {
                _entry = new Entry { Keyboard = Keyboard.Numeric, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand, WidthRequest = 50, Text = _viewModel.Value, IsEnabled = viewModel.Enabled };
                Children.Add(_entry);
            }
            
        }

        public void Enter()
        {
            if (_picker != null)
            {
                _picker.SelectedIndexChanged += PickerOnSelectedIndexChanged;
            }
            else
            {
                _entry.Completed += EntryOnCompleted;
                _entry.Focused += EntryOnFocused;
                _entry.Unfocused += EntryOnUnfocused;
            }

            _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
        }

        public void Leave()
        {
            if (_picker != null)
            {
                _picker.SelectedIndexChanged -= PickerOnSelectedIndexChanged;
            }
            else
            {
                _entry.Completed -= EntryOnCompleted;
                _entry.Focused -= EntryOnFocused;
                // Unfocus is called while the Unfocused handler is still attached, so an Unfocused
                // event it raises can still commit the typed text.
                _entry.Unfocus();
                _entry.Unfocused -= EntryOnUnfocused;
            }

            _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == IncrementPropertyViewModel.ValueProperty)
            {
                // While EntryOnUnfocused is writing, the echo is skipped because that method sets
                // the entry text itself.
                if (!_changingEntry && _entry != null)
                    _entry.Text = _viewModel.Value;
            }
        }

        private void EntryOnCompleted(object sender, EventArgs eventArgs)
        {
        }

        private void EntryOnFocused(object sender, FocusEventArgs focusEventArgs)
        {
        }

        private void EntryOnUnfocused(object sender, FocusEventArgs focusEventArgs)
        {
            // Guards against re-entry from the writes below.
            if (_changingEntry)
                return;

            try
            {
                _changingEntry = true;
                _viewModel.Value = _entry.Text;
                // The entry is reloaded from the model so it shows the value the model kept, which
                // may differ from what was typed.
                _entry.Text = _viewModel.Value;
            }
            finally
            {
                _changingEntry = false;
            }
        }

        private void PickerOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            // Index 0 becomes "1"; the invariant culture keeps the digits unlocalized.
            _viewModel.Value = (_picker.SelectedIndex + 1).ToString(CultureInfo.InvariantCulture);
        }

        public void SetFocus()
        {
        }
    }
}
