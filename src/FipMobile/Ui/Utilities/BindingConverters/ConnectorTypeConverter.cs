/*
 * Gives the display text of a bound ConnectorType through its AsString extension; binding text
 * back to a connector type is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Extensions;

namespace FipMobile.Ui.Utilities.BindingConverters
{
    /// <summary>
    /// A value converter from the connector type into a string.
    /// </summary>
    [ContentProperty("Text")]
    class ConnectorTypeConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameters, CultureInfo cultureInfo)
        {
            // A null or non-ConnectorType value throws on this unboxing cast.
            var connectorType = (ConnectorType)value;
            return connectorType.AsString();
        }

        public object ConvertBack(object value, Type type, object parameters, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
