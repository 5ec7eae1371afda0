/*
 * Gives the display text of a bound FiberType through its AsString extension, for one-way bindings
 * only.
 */
using System;
using System.Globalization;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Xamarin.Forms;

namespace FipMobile.Ui.Utilities.BindingConverters
{
    /// <summary>
    /// A value converter from the fiber type into a string.
    /// </summary>
    [ContentProperty("Text")]
    class FiberTypeConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameters, CultureInfo cultureInfo)
        {
            // A boxed FiberType is required; null or another type throws here.
            var fiberType = (FiberType)value;
            return fiberType.AsString();
        }

        public object ConvertBack(object value, Type type, object parameters, CultureInfo cultureInfo)
        {
            // Any two-way binding that tries to write back ends up here and throws.
            throw new NotImplementedException();
        }
    }
}
