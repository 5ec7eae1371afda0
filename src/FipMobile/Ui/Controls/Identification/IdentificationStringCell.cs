/*
 * Supplies the text-entry editor for an identification field cell, passing the base cell a factory
 * that builds the entry. The entry is bound two-way to the field's Value, and typed text goes
 * through the field's Validate before it is stored. A smaller named font size is used when
 * UseSmallerText returns true.
 */
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.Identification
{
    internal class IdentificationStringCell : IdentificationBaseCell<Entry>
    {
        /// <summary>
        /// The lambda is handed to the base cell, which decides when the entry is actually built.
        /// </summary>
        public IdentificationStringCell(IdentificationFieldViewModel identificationField)
            : base(identificationField, () => CreateEditView(identificationField))
        {
        }

        private static Entry CreateEditView(IdentificationFieldViewModel identificationField)
        {
            var resultView = new Entry
            {
                Keyboard = Keyboard.Text,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = true
            };

            if (UseSmallerText())
                resultView.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry));

            var converter = new StringConverter(identificationField);
            // The binding names no source, so it resolves against the entry's BindingContext.
            resultView.SetBinding(Entry.TextProperty, IdentificationFieldViewModel.ValueProperty, BindingMode.TwoWay, converter);
            return resultView;
        }

        private class StringConverter : IValueConverter
        {
            private readonly IdentificationFieldViewModel _identificationField;

            public StringConverter(IdentificationFieldViewModel identificationField)
            {
                _identificationField = identificationField;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The result of Validate, not the raw text, is what the binding writes to Value.
                return _identificationField.Validate(value.ToString());
            }
        }
    }
}
