// Stand-in for the maker's Kernos measure file model (Ralsanex.Kernos), written from the program's callers.
using System;
using System.Globalization;

namespace Ralsanex.Kernos
{
    /// <summary>
    /// The device's time zone and date and time formats, as measure documents show them.
    /// </summary>
    public static class Services
    {
        public static string CurrentDateFormat => CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

        public static string CurrentTimeFormat => CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;

        /// <summary>
        /// Offset of the local time zone from UTC at a date.
        /// </summary>
        public static TimeSpan CurrentTimezoneSpan(DateTime date)
        {
            return TimeZoneInfo.Local.GetUtcOffset(date);
        }
    }
}
