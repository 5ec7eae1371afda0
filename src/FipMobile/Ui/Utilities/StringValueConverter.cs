/*
 * Renders any bound value as text with its ToString, optionally upper- or lower-cased according to
 * the mode fixed at construction; conversion back is not supported.
 */
using System;
using Xamarin.Forms;

namespace FipMobile.Ui.Utilities
{
    /// <summary>
    /// This class is designed to convert string, providing support for uppercase transformation for the moment.
    /// </summary>
    class StringValueConverter : IValueConverter
    {
        public enum ConversionType
        {
            None,
            ToUpper,
            ToLower,
        }

        private readonly ConversionType _conversionType;

        public StringValueConverter(ConversionType conversionType)
        {
            _conversionType = conversionType;
        }

        /// <summary>
        /// The parameterless constructor leaves text unchanged.
        /// </summary>
        public StringValueConverter()
        {
            _conversionType = ConversionType.None;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value stays null rather than becoming an empty string.
            if (value == null) return null;

            switch (_conversionType)
            {
                case ConversionType.ToUpper:
                    // The culture argument is ignored: ToString, ToUpper and ToLower all use the
                    // thread's current culture.
                    return (value.ToString()).ToUpper();
                case ConversionType.ToLower:
                    return (value.ToString()).ToLower();
                case ConversionType.None:
                default:
                    // Any value that is not a string is first turned into text, e.g. the int 7
                    // becomes "7".
                    return value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
