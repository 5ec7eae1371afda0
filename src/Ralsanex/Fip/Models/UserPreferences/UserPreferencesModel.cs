/*
 * Holds the user's preference values and their factory defaults, plus rules that derive a save
 * decision, the active multi-fiber tip and a valid connector from them. The constructor reads the
 * default data folder from IFilesInfo, sets MfCompatibility to Both, then applies every default
 * through three revert methods. The multi-fiber revert reuses whatever MfCompatibility is current,
 * so it must already be set. Only AutoNavigateType goes through NotifierObject's ChangeProperty;
 * the other preferences are plain auto-properties. Copy builds a fresh instance and overwrites
 * most of its values with this one's.
 */
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.UserPreferences
{
    public class UserPreferencesModel : NotifierObject
    {
        /// <summary>
        /// Written to CaptureOverviewDelay by every multi-fiber revert.
        /// </summary>
        public const int DEFAULT_CAPTURE_OVERVIEW_DELAY = 500;

        private readonly string _defaultDataFolder;

        private readonly IFilesInfo _filesInfo;

        #region Ctor

        public UserPreferencesModel(IFilesInfo filesInfo)
        {
            // The folder is read once and kept, so SetDefaultFolder restores this captured value
            // rather than asking filesInfo again.
            _defaultDataFolder = filesInfo.DefaultDataFolder;
            // Must come before RevertToFactorySettings, because the multi-fiber revert passes the
            // current MfCompatibility back into ChangeMfCompatibility; with Both,
            // MfConnectorTipType then takes the display tip, ThreeStepTriggerTip.
            MfCompatibility = MfCompatibility.Both;
            _filesInfo = filesInfo;
            RevertToFactorySettings();
        }

        #endregion Ctor

        #region Accessors

        public bool WarnUserFirmwareUpdateIsRecommended { get; set; }

        public bool WarnUserSoftwareUpdateIsRecommended { get; set; }

        public bool DisplayPowerMeterControls { get; set; }

        public bool ClearPowerMeterResultsOnLive { get; set; }

        public AutoConnectType AutoConnectType { get; set; }

        public string LastUsedFipSerialNumber { get; set; }

        public string DefaultFileFolder { get; set; }

        public bool AutoSave { get; set; }

        public bool AutoSaveIfFail { get; set; }

        public bool AutoSaveIfPass { get; set; }

        public bool AutoCreatePdf { get; set; }

        private AutoNavigateType _autoNavigateType;

        public AutoNavigateType AutoNavigateType
        {
            get { return _autoNavigateType; }
            // Unlike the other preferences, this setter goes through ChangeProperty with the name
            // constant below.
            set { ChangeProperty(PropertyAutoNavigateType, value, ref _autoNavigateType); }
        }

        /// <summary>
        /// Name string passed to ChangeProperty for AutoNavigateType; it must be kept in step if
        /// the property is renamed.
        /// </summary>
        public static readonly string PropertyAutoNavigateType = "AutoNavigateType";

        public ReportFileType ReportFileType { get; set; }

        public ReportSection ReportSectionsPdf { get; set; }

        public ReportSection ReportSectionsHtml { get; set; }

        public ReportSection ReportSectionsMhtml { get; set; }

        public ReportSection ReportSectionsXml { get; set; }

        public MfConnectorTipType MfConnectorTipTypeDisplay { get; set; }

        public MfConnectorTipType MfConnectorTipType { get; set; }

        /// <summary>
        /// Changes only through ChangeMfCompatibility, which also recomputes MfConnectorTipType,
        /// and no revert method resets it.
        /// </summary>
        public MfCompatibility MfCompatibility { get; private set; }

        public bool HighResolution { get; set; }

        public bool StopOnFirstFail { get; set; }

        public bool IncludeMultiFiberOverlay { get; set; }

        public int CaptureOverviewDelay { get; set; }

        public int ProbeRemainingMinute { get; private set; }

        public string PreferredSharingFileFormat { get; set; }

        public bool Analytics { get; set; }

        public bool DisplayAnalysisError { get; set; }

        public bool Location { get; set; }

        #endregion Accessors

        #region UserPreference Methods

        /// <summary>
        /// AutoSave returns true for any result, including null; otherwise a null result never
        /// saves, a true result saves only with AutoSaveIfPass and a false one only with
        /// AutoSaveIfFail. Example: AutoSave false, AutoSaveIfFail true, result false gives true,
        /// while result true gives false.
        /// </summary>
        public bool CanSave(bool? result)
        {
            if (AutoSave) return true;
            if (!result.HasValue) return false;

            if (AutoSaveIfPass)
                if (result.Value)
                    return true;

            if (AutoSaveIfFail)
                if (!result.Value)
                    return true;

            return false;
        }

        /// <summary>
        /// Applies the three groups in order; only the multi-fiber group reads existing state,
        /// namely MfCompatibility.
        /// </summary>
        public void RevertToFactorySettings()
        {
            RevertGeneralPreferencesToFactorySettings();
            RevertReportPreferencesToFactorySettings();
            RevertMfConnectorPreferencesToFactorySettings();
        }

        public void RevertGeneralPreferencesToFactorySettings()
        {
            WarnUserFirmwareUpdateIsRecommended = true;
            WarnUserSoftwareUpdateIsRecommended = true;
            DisplayPowerMeterControls = true;
            ClearPowerMeterResultsOnLive = true;
            AutoConnectType = AutoConnectType.FirstDetectedUsb;
            AutoSave = false;
            AutoSaveIfPass = false;
            AutoSaveIfFail = false;
            AutoCreatePdf = false;
            AutoNavigateType = AutoNavigateType.Never;
            SetDefaultFolder();
        }

        public void RevertReportPreferencesToFactorySettings()
        {
            ReportFileType = ReportFileType.PDF;
            ReportSectionsPdf = ReportSection.All;
            ReportSectionsHtml = ReportSection.All;
            ReportSectionsMhtml = ReportSection.All;
            ReportSectionsXml = ReportSection.All;
        }

        public void RevertMfConnectorPreferencesToFactorySettings()
        {
            // The display tip is reset before ChangeMfCompatibility runs, so that under Both the
            // active tip also becomes ThreeStepTriggerTip.
            MfConnectorTipTypeDisplay = MfConnectorTipType.ThreeStepTriggerTip;

            // Re-applies the current compatibility rather than a fixed one, so only
            // MfConnectorTipType is recomputed here.
            ChangeMfCompatibility(MfCompatibility);

            StopOnFirstFail = false;
            HighResolution = false;
            IncludeMultiFiberOverlay = true;
            CaptureOverviewDelay = DEFAULT_CAPTURE_OVERVIEW_DELAY;
        }

        public void ChangeMfCompatibility(MfCompatibility mfCompatibility)
        {
            MfCompatibility = mfCompatibility;
            // Micrometric forces MicrometricTip, ThreePosition forces ThreeStepTriggerTip and
            // ThreePositionTranceiver forces ThreeStepTransceiverTip; Both follows
            // MfConnectorTipTypeDisplay. Any other value is still stored but leaves
            // MfConnectorTipType unchanged.
            switch (mfCompatibility)
            {
                case Fip.MfCompatibility.Micrometric:
                    MfConnectorTipType = MfConnectorTipType.MicrometricTip;
                    break;
                case Fip.MfCompatibility.ThreePosition:
                    MfConnectorTipType = MfConnectorTipType.ThreeStepTriggerTip;
                    break;
                case Fip.MfCompatibility.Both:
                    MfConnectorTipType = MfConnectorTipTypeDisplay;
                    break;
                case Fip.MfCompatibility.ThreePositionTranceiver:
                    MfConnectorTipType = MfConnectorTipType.ThreeStepTransceiverTip;
                    break;
            }
        }

        public void SetDefaultFolder()
        {
            DefaultFileFolder = _defaultDataFolder;
        }

        /// <summary>
        /// Connectors for which IsMf is false pass through unchanged. For the others,
        /// MfCompatibility picks the result; under Both it follows the display tip, so
        /// ThreeStepTransceiverTip gives MFTRANCEIVER and MicrometricTip falls through to MPO12. A
        /// compatibility value that no case matches returns the input connector.
        /// </summary>
        public ConnectorType GetValidConnector(ConnectorType connector)
        {
            if (connector.IsMf())
            {
                switch (MfCompatibility)
                {
                    case Fip.MfCompatibility.Micrometric:
                        return ConnectorType.MPO12;
                    case Fip.MfCompatibility.ThreePosition:
                        return ConnectorType.MF;
                    case Fip.MfCompatibility.Both:
                        if (MfConnectorTipTypeDisplay == MfConnectorTipType.ThreeStepTriggerTip)
                            return ConnectorType.MF;

                        if (MfConnectorTipTypeDisplay == MfConnectorTipType.ThreeStepTransceiverTip)
                            return ConnectorType.MFTRANCEIVER;

                        return ConnectorType.MPO12;

                    case Fip.MfCompatibility.ThreePositionTranceiver:
                        return ConnectorType.MFTRANCEIVER;
                }
            }

            return connector;
        }

        /// <summary>
        /// The initializer runs after the constructor's factory revert and overwrites it. Both tip
        /// properties are copied directly rather than recomputed. Properties that are not listed,
        /// such as LastUsedFipSerialNumber, PreferredSharingFileFormat and MfCompatibility, keep
        /// the new instance's constructor values.
        /// </summary>
        public UserPreferencesModel Copy()
        {
            return new UserPreferencesModel(_filesInfo)
                       {
                           WarnUserFirmwareUpdateIsRecommended = WarnUserFirmwareUpdateIsRecommended,
                           WarnUserSoftwareUpdateIsRecommended = WarnUserSoftwareUpdateIsRecommended,
                           DisplayPowerMeterControls = DisplayPowerMeterControls,
                           ClearPowerMeterResultsOnLive = ClearPowerMeterResultsOnLive,
                           AutoConnectType = AutoConnectType,
                           AutoSave = AutoSave,
                           AutoSaveIfPass = AutoSaveIfPass,
                           AutoSaveIfFail = AutoSaveIfFail,
                           AutoCreatePdf = AutoCreatePdf,
                           AutoNavigateType = AutoNavigateType,
                           DefaultFileFolder = DefaultFileFolder,
                           ReportFileType = ReportFileType,
                           ReportSectionsPdf = ReportSectionsPdf,
                           ReportSectionsHtml = ReportSectionsHtml,
                           ReportSectionsMhtml = ReportSectionsMhtml,
                           ReportSectionsXml = ReportSectionsXml,
                           HighResolution = HighResolution,
                           StopOnFirstFail = StopOnFirstFail,
                           IncludeMultiFiberOverlay = IncludeMultiFiberOverlay,
                           CaptureOverviewDelay = CaptureOverviewDelay,
                           MfConnectorTipTypeDisplay = MfConnectorTipTypeDisplay,
                           MfConnectorTipType = MfConnectorTipType,
                           
                       };
        }

        #endregion UserPreference Methods
    }
}
