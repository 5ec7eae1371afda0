/*
 * Converts a bound PolishingType value to display text through its AsString extension; conversion
 * back is not supported.
 */
using System;
using System.Globalization;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Xamarin.Forms;

namespace FipMobile.Ui.Utilities.BindingConverters
{
  class PolishingTypeConverter : IValueConverter
  {
    public object Convert(object value, System.Type type, object parameters, CultureInfo cultureInfo)
    {
      // The cast throws if the bound value is null or not a PolishingType.
      PolishingType state = (PolishingType) value;
      return state.AsString();
    }

    public object ConvertBack(object value, System.Type type, object parameters, CultureInfo cultureInfo)
    {
      throw new NotImplementedException();
    }
  }
}
