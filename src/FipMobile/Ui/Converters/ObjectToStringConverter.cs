/*
 * A one-way converter that shows any bound value through its ToString and passes null through
 * unchanged; converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FipMobile.Ui.Converters
{
    class ObjectToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
