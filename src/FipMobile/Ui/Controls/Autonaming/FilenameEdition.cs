/*
 * Builds a grid for editing an automatic file name. It holds a labelled entry bound two-way to the
 * view model's custom file name and, when advanced edition is supported, a labelled picker of
 * separators bound to the separator index. The wide layout puts each label in a fixed 100-unit
 * column beside its editor; the narrow layout has one column and places each label above its
 * editor. Text typed in the entry passes through the view model's ValidateCustomFilename before it
 * reaches the source.
 */
using System;
using System.Globalization;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.Resources.Properties.Optical;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.Autonaming
{
    public class FilenameEdition : Grid
    {
        private readonly AutonamingViewModel _viewModel;
        private readonly Entry _customFileName;
        private readonly Picker _separator;

        public FilenameEdition(AutonamingViewModel viewModel, bool isWide)
        {
            _viewModel = viewModel;

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Start;

            // Wide: column 0 is fixed at 100 and column 1 takes the rest. Narrow: only the star
            // column exists, so every child goes in column 0.
            if (isWide)
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var customLabel = new Label { Text = OpticalResources.Get("AutoNamingCustom") + ":", VerticalTextAlignment = TextAlignment.Start, VerticalOptions = LayoutOptions.Center };
            _customFileName = new Entry { Keyboard = Keyboard.Text, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand};
            var converter = new CustomFilenameConverter(_viewModel);

            _customFileName.SetBinding(Entry.TextProperty, TabbedAutonamingViewModel.CustomFileNameProperty, BindingMode.TwoWay, converter);
            _customFileName.BindingContext = _viewModel;

            if (isWide)
            {
                Children.Add(customLabel, 0, 0);
                Children.Add(_customFileName, 1, 0);
            }
            else
            {
                Children.Add(customLabel, 0, 0);
                Children.Add(_customFileName, 0, 1);
            }

            // Without advanced edition _separator stays null and only the first one (wide) or two
            // (narrow) rows are used.
            if (!viewModel.SupportAdvancedEdition)
                return;
            
            var separatorLabel = new Label { Text = OpticalResources.Get("LabelSeparator"), VerticalTextAlignment = TextAlignment.Center};
            _separator = new Picker { HorizontalOptions = LayoutOptions.FillAndExpand};
            // Items follow SeparatorList order, so the picker's SelectedIndex is an index into
            // that list.
            foreach (var element in viewModel.SeparatorList)
                _separator.Items.Add(element.DisplayName);

            if (isWide)
            {
                Children.Add(separatorLabel, 0, 1);
                Children.Add(_separator, 1, 1);
            }
            else
            {
                Children.Add(separatorLabel, 0, 2);
                Children.Add(_separator, 0, 3);
            }


            // Picker.SelectedIndexProperty defaults to two-way binding, so BindingMode.Default
            // writes the user's choice back. The binding is set after the items are filled, so the
            // bound index applies to the full list.
            _separator.SetBinding(Picker.SelectedIndexProperty, TabbedAutonamingViewModel.SeparatorIndexProperty, BindingMode.Default);
            _separator.BindingContext = _viewModel;
        }

        private class CustomFilenameConverter : IValueConverter
        {
            private readonly AutonamingViewModel _viewModel;

            public CustomFilenameConverter(AutonamingViewModel viewModel)
            {
                _viewModel = viewModel;
            }

            /// <summary>
            /// The model value is shown as is.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Whatever ValidateCustomFilename returns is what the binding stores, so
                // validation can replace the typed text.
                return _viewModel.ValidateCustomFilename(value.ToString());
            }
        }
    }
}
