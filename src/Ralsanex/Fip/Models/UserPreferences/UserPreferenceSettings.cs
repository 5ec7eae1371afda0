/*
 * Gathers the string keys under which individual preferences are stored, so reads and writes can
 * share one spelling per key. Because these are const, their values are compiled into any code
 * that references them. Changing a value therefore needs those users rebuilt.
 */
namespace Ralsanex.Fip.Models.UserPreferences
{
    public static class UserPreferenceSettings
    {
        /// <summary>
        /// The stored key text can differ from the constant's name. Here UseAnalytics stores under
        /// "Analytics", so search by value when tracing stored data.
        /// </summary>
        public const string UseAnalytics = "Analytics";
        /// <summary>
        /// The key is "ApprovedEULAHash", not the constant's own name.
        /// </summary>
        public const string ApprovedEULA = "ApprovedEULAHash";
        public const string AutoCreateReport = "AutoCreateReport";
        public const string AutoSave = "AutoSave";
        public const string AutoSaveIfFail = "AutoSaveIfFail";
        public const string AutoSaveIfPass = "AutoSaveIfPass";
        public const string AutoConnectType = "AutoConnectType";
        public const string MainActivityRunning = "MainActivityRunning";
        public const string DisplayAnalysisError= "DisplayAnalysisError";
        /// <summary>
        /// EnableGeoLocation stores under "Location", and PreferredShareFileFormat stores under
        /// "PreferredFileFormat".
        /// </summary>
        public const string EnableGeoLocation = "Location";
        public const string PreferredShareFileFormat = "PreferredFileFormat";
        public const string StopOnFirstFail = "StopOnFirstFail";

        public const string HighResolution = "HighResolution";
        public const string CaptureOverviewDelay = "CaptureOverviewDelay";
        public const string ClearPowerMeterResultsOnLive = "ClearPowerMeterResultsOnLive";
        public const string DisplayPowerMeterControls = "DisplayPowerMeterControls";
        public const string IncludeMultiFiberOverlay = "IncludeMultiFiberOverlay";
        public const string MfConnectorTipType = "MfConnectorTipType";

        public const string ReportFileType = "ReportFileType";
        /// <summary>
        /// The PDF sections key has no format suffix, unlike the HTML, MHTML and XML keys. Renaming
        /// it to match would leave values already stored under "ReportSections" unread.
        /// </summary>
        public const string ReportSectionsPdf = "ReportSections";
        public const string ReportSectionsHtml = "ReportSectionsHtml";
        public const string ReportSectionsMhtml = "ReportSectionsMhtml";
        public const string ReportSectionsXml = "ReportSectionsXml";

        public const string WarnUserFirmwareUpdateIsRecommended = "WarnUserFirmwareUpdateIsRecommended";
        public const string WarnUserSoftwareUpdateIsRecommended = "WarnUserSoftwareUpdateIsRecommended";
        public const string DefaultFileFolder = "DefaultFileFolder";
        public const string LastUsedFipSerialNumber = "LastUsedFipSerialNumber";

        public const string AutoNavigateType = "AutoNavigateType";

        public const string SampleFileCreated = "SampleFileCreated";
        public const string IsFirstLaunch = "IsFirstLaunch";
        public const string ExistingDataMigrated = "ExistingDataMigrated";
    }
}
