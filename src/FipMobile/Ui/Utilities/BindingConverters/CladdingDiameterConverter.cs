/*
 * Formats a bound cladding diameter, held as an int, for display through the AsCladdingString
 * extension; only one-way bindings can use it.
 */
using System;
using System.Globalization;
using Ralsanex.Fip.Extensions;
using Xamarin.Forms;

namespace FipMobile.Ui.Utilities.BindingConverters
{
    /// <summary>
    /// A value converter from the cladding diameter into a string.
    /// </summary>
    [ContentProperty("Text")]
    class CladdingDiameterConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameters, CultureInfo cultureInfo)
        {
            // The value must be a boxed int; a null, a long or a double throws on this cast.
            int diameter = (int)value;
            return diameter.AsCladdingString();
        }

        public object ConvertBack(object value, Type type, object parameters, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
