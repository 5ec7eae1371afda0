/*
 * Collects the inputs every report needs for one measurement: the sections to include, the file
 * name, a time zone offset, date and time formats, and whether it is an MPO report. The
 * constructor captures these once. Settings and MxpSettings then build new metadata objects on
 * each read, for the report renderer and the MXP artifact builder. Language and font are resolved
 * from the current thread's UI culture at the moment Settings is read, not at construction.
 */
namespace Ralsanex.Fip.Api.Reports
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Ralsanex.Fip.Models;
    using Ralsanex.Fip.Models.UserPreferences;
    using Ralsanex.Kernos;
    using Ralsanex.Kernos.Optical;
    using Ralsanex.Report.Module.Common.Metadata;
    using Ralsanex.Report.Module.Fip;

    public class ReportSettings
    {
        private const string CMAX_MODULE_NAME = "cmax";
        private TimeSpan _timezoneSpan;
        private bool _mpoReport;

        private readonly string _currentDateFormat;
        private readonly string _currentTimeFormat;
        private readonly string _filename;
        private readonly ReportSection _reportSections;

        public static string DefaultFontFamily { get; set; }

        #region Constructor

        public ReportSettings(OpticalData opticalData, ReportSection reportSections, string filename)
        {
            SetCurrentCulture();

            _reportSections = reportSections;

            if ((opticalData.Measures != null) && (opticalData.Measures.Count > 0))
            {
                // Only the first measure's type decides the MPO flag; null or empty measures give
                // a normal report.
                _mpoReport = opticalData.Measures[0] is CmaxV2MultiMeasures3Images;
            }
            else
            {
                _mpoReport = false;
            }

            // The report date is the DateTime of the last CmaxV2Measure in the list, or the
            // present local time when there is none. That date is what gets passed to
            // Services.CurrentTimezoneSpan.
            DateTime currentDate = DateTime.Now;
            if (opticalData.Measures != null)
            foreach (Measure measure in opticalData.Measures)
            {
                CmaxV2Measure cmaxMeasure = measure as CmaxV2Measure;
                if (cmaxMeasure != null)
                {
                    currentDate = cmaxMeasure.DateTime;
                }
            }

            _timezoneSpan = Services.CurrentTimezoneSpan(currentDate);
            _currentDateFormat = Services.CurrentDateFormat;
            _currentTimeFormat = Services.CurrentTimeFormat;
            // Keeps only the name part, so C:\out\r1.pdf is stored as r1.pdf.
            _filename = new FileInfo(filename).Name;
        }

        private void SetCurrentCulture()
        {
        }
        #endregion

        #region Public Properties
        public FipMetadata Settings
        {
            get
            {
                // Each read builds a new object. The section flags map one to one onto Include
                // properties, while the second image, thresholds, diagnostics and several other
                // sections are always off.
                var mdata = new FipMetadata()
                {
                    ReportType = CMAX_MODULE_NAME,
                    MeasurementFile = _filename,
                    DistanceUnit = EDistanceUnit.Micrometer,
                    IncludeSignature = true,
                    IncludePageNumber = true,
                    IncludeDate = true,
                    Language = CurrentLanguageId,
                    TimeZoneIndicator = false,
                    TimeZone = _timezoneSpan,
                    DateFormat = _currentDateFormat,
                    TimeFormat = _currentTimeFormat,
                    IncludeGlobalStatus = true,
                    IncludeGeneralInfo = _reportSections.HasFlag(ReportSection.GeneralInfo),
                    IncludeLocations = _reportSections.HasFlag(ReportSection.Locations),
                    IncludeParameters = _reportSections.HasFlag(ReportSection.Parameters),
                    IncludeImage = _reportSections.HasFlag(ReportSection.CoreImage),
                    IncludeVariableResults = _reportSections.HasFlag(ReportSection.Zones1),
                    IncludeSecondVariableResults = _reportSections.HasFlag(ReportSection.Zones2),
                    IncludeSecondImage = false,
                    IncludeThresholds = false,
                    IncludeIdentifiers = _reportSections.HasFlag(ReportSection.Identifiers),
                    IncludeGlobalResults = false,
                    IncludeDiagnostics = false,
                    IncludeFiberSection = false,
                    IncludeSettings = false,
                    IncludeMarkers = false,
                    IncludeInjectionLevel = false,
                    GenerateSplitMeasures = false,
                    PowerUnit = Unit.Absolute,
                    MpoReport = _mpoReport,
                };

                // Picks a font by the resolved language. For example, Korean gets
                // NanumBarunGothic, and English, German, Spanish or French get Droid Sans.
                switch (mdata.Language)
                {
                    case ELanguage.Japanese:
                    case ELanguage.SimplifiedChinese:
                    case ELanguage.TraditionalChinese:
                    case ELanguage.Portuguese:
                        mdata.FontName = "Droid Sans Fallback";
                        break;
                    case ELanguage.Korean:
                        mdata.FontName = "NanumBarunGothic";
                        break;
                    default:
                        mdata.FontName = "Droid Sans";
                        break;
                }

                return mdata;
            }
        }

        public Ralsanex.Mxp.Module.Fip.FipMetadata MxpSettings
        {
            get
            {
                // Carries the same file name, formats and time zone as Settings, with the offset
                // given in ticks; one hour, for example, is 36,000,000,000.
                var mdata = new Ralsanex.Mxp.Module.Fip.FipMetadata
                {
                    Type = CMAX_MODULE_NAME,
                    DistanceUnit = Ralsanex.Mxp.Module.Common.EDistanceUnit.Micrometer,
                    FileName = _filename,
                    TimeZoneTicks = _timezoneSpan.Ticks,
                    DateFormat = _currentDateFormat,
                    TimeFormat = _currentTimeFormat,
                    GenerateSplitMeasures = false,
                    PowerUnit = Unit.Absolute,
                };

                return mdata;
            }
        }

        public static ELanguage CurrentLanguageId
        {
            get
            {
                // Keys are compared ordinally, so case and exact spelling matter.
                var translations = new Dictionary<string, ELanguage>
                {
                    { "en", ELanguage.English },
                    { "de", ELanguage.German },
                    { "es", ELanguage.Spanish },
                    { "fr", ELanguage.French},
                    { "zh-CHS", ELanguage.SimplifiedChinese},
                    { "zh-CN", ELanguage.SimplifiedChinese},
                    { "zh-SG", ELanguage.SimplifiedChinese},
                    { "ko", ELanguage.Korean},
                };

                var currentCulture = CurrentCultureInfo;

                foreach (var translatedCulture in translations)
                {
                    // The culture name is tried first, then its parent, then English. For example,
                    // fr-CA has no exact key but its parent fr gives French, while ja-JP and its
                    // parent ja find nothing and fall back to English.
                    if (string.CompareOrdinal(translatedCulture.Key, currentCulture.Name) == 0)
                        return translatedCulture.Value;
                }

                foreach (var translatedCulture in translations)
                {
                    if (string.CompareOrdinal(translatedCulture.Key, currentCulture.Parent.Name) == 0)
                        return translatedCulture.Value;
                }

                return ELanguage.English;
            }
        }

        private static System.Globalization.CultureInfo CurrentCultureInfo
        {
            get
            {
                var cInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;

                // Only specific culture have font defined
                if (cInfo.IsNeutralCulture)
                {
                    // A neutral UI culture such as de becomes its specific form, de-DE, which
                    // CurrentLanguageId then matches through its parent de.
                    cInfo = System.Globalization.CultureInfo.CreateSpecificCulture(cInfo.TwoLetterISOLanguageName);
                }

                return cInfo;
            }
        }

        private string GetFontName(ELanguage language, ELanguage orignalLanguage)
        {
            return "Arial";
        }
        #endregion
    }
}
