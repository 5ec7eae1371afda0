/*
 * Converts a bound UTC DateTime into the time zone supplied at construction, for display. A null
 * value yields DateTime.MinValue, and conversion back is not supported.
 */
using Ralsanex.Fip.Images;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FipMobile.Ui.Utilities.BindingConverters
{
  internal class TimeFormatBindingConverter : IValueConverter
  {
    private TimeZoneInfo _timeZoneInfo;

    public TimeFormatBindingConverter(TimeZoneInfo timeZoneInfo)
    {
      _timeZoneInfo = timeZoneInfo;
    }

    public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
      {
        return DateTime.MinValue;
      }

      // ConvertTimeFromUtc throws if the value's Kind is Local.
      DateTime converted = TimeZoneInfo.ConvertTimeFromUtc((DateTime)value, _timeZoneInfo);
      return converted;
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
