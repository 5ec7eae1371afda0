// Stand-in for the maker's report engine (Ralsanex.Report), written from the program's callers.
using System;
using System.Globalization;

namespace Ralsanex.Report.Module.Common.Metadata
{
    /// <summary>
    /// Language of a report.
    /// </summary>
    public enum ELanguage
    {
        English,
        French,
        German,
        Spanish,
        Portuguese,
        Japanese,
        Korean,
        SimplifiedChinese,
        TraditionalChinese
    }

    /// <summary>
    /// Unit of the distances (sizes, diameters) a report shows.
    /// </summary>
    public enum EDistanceUnit
    {
        Micrometer
    }

    /// <summary>
    /// How power values are shown: absolute (dBm).
    /// </summary>
    public enum Unit
    {
        Absolute
    }

    /// <summary>
    /// What a report holds and how it shows dates: the settings common to every kind of report.
    /// </summary>
    public class MetaData
    {
        public string ReportType { get; set; }

        /// <summary>
        /// Name of the measure file the report is made from.
        /// </summary>
        public string MeasurementFile { get; set; }

        public EDistanceUnit DistanceUnit { get; set; }

        public Unit PowerUnit { get; set; }

        public ELanguage Language { get; set; }

        public string FontName { get; set; }

        public bool IncludeSignature { get; set; }

        public bool IncludePageNumber { get; set; }

        public bool IncludeDate { get; set; }

        /// <summary>
        /// True to show the offset from UTC after each date.
        /// </summary>
        public bool TimeZoneIndicator { get; set; }

        public TimeSpan TimeZone { get; set; }

        public string DateFormat { get; set; }

        public string TimeFormat { get; set; }

        public bool GenerateSplitMeasures { get; set; }

        /// <summary>
        /// A date as this report shows it.
        /// </summary>
        public string FormatDate(DateTimeOffset date)
        {
            var dateFormat = string.IsNullOrEmpty(DateFormat) ? "d" : DateFormat;
            var timeFormat = string.IsNullOrEmpty(TimeFormat) ? "T" : TimeFormat;
            var text = date.DateTime.ToString(dateFormat, CultureInfo.CurrentCulture) + " "
                + date.DateTime.ToString(timeFormat, CultureInfo.CurrentCulture);
            if (TimeZoneIndicator)
            {
                text += string.Format(CultureInfo.InvariantCulture, " (UTC{0}{1:hh\\:mm})", date.Offset < TimeSpan.Zero ? "-" : "+", date.Offset.Duration());
            }

            return text;
        }
    }
}
