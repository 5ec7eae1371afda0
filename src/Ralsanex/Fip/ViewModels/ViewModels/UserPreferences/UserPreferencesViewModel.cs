using System;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.UserPreferences
{
    /// <summary>
    /// Class UserPreferencesViewModel.
    /// </summary>
    public class UserPreferencesViewModel : BaseViewModel
    {
        /// <summary>
        /// The warn user firmware update is recommended
        /// </summary>
        bool warnUserFirmwareUpdateIsRecommended;

        /// <summary>
        /// The warn user software update is recommended
        /// </summary>
        bool warnUserSoftwareUpdateIsRecommended;

        /// <summary>
        /// Determines whether display power meter control variables.
        /// </summary>
        bool displayPowerMeterControls;

        /// <summary>
        /// Determines whether clear power meter results on live is cleared when Live is started.
        /// </summary>
        bool clearPowerMeterResultsOnLive;

        /// <summary>
        /// The auto save
        /// </summary>
        bool autoSave;

        /// <summary>
        /// The auto save if fail
        /// </summary>
        bool autoSaveIfFail;

        /// <summary>
        /// The auto save if pass
        /// </summary>
        bool autoSaveIfPass;

        /// <summary>
        /// The auto create PDF
        /// </summary>
        bool autoCreatePdf;

        /// <summary>
        /// The default file folder
        /// </summary>
        string defaultFileFolder;

        /// <summary>
        /// The type of the auto connect
        /// </summary>
        int autoConnectType;

        /// <summary>
        /// The type of the auto navigate
        /// </summary>
        int autoNavigateType;

        /// <summary>
        /// The type of the report file
        /// </summary>
        int reportFileType;

        /// <summary>
        /// The general report sections
        /// </summary>
        bool[] reportSectionsGeneral;

        /// <summary>
        /// The location report sections
        /// </summary>
        bool[] reportSectionsLocation;

        /// <summary>
        /// The identifiers report sections
        /// </summary>
        bool[] reportSectionsIdentifiers;

        /// <summary>
        /// The test parameters report sections
        /// </summary>
        bool[] reportSectionsTestParameters;

        /// <summary>
        /// The results report sections
        /// </summary>
        bool[] reportSectionsResults;

        /// <summary>
        /// The pm results report sections
        /// </summary>
        bool[] reportSectionsPmResults;

        /// <summary>
        /// The graphics report sections
        /// </summary>
        bool[] reportSectionsGraphics;

        /// <summary>
        /// The high resolution
        /// </summary>
        bool highResolution;

        /// <summary>
        /// The stop on first fail
        /// </summary>
        bool stopOnFirstFail;

        /// <summary>
        /// The include multi fiber overlay
        /// </summary>
        bool includeMultiFiberOverlay;

        /// <summary>
        /// The capture overview delay
        /// </summary>
        string captureOverviewDelay;

        /// <summary>
        /// The type of the mf connector tip
        /// </summary>
        MfConnectorTipType mfConnectorTipType;

        /// <summary>
        /// The type of the mf connector tip display
        /// </summary>
        MfConnectorTipType mfConnectorTipTypeDisplay;

        /// <summary>
        /// The preference model
        /// </summary>
        private readonly UserPreferencesModel _model;

        /// <summary>
        /// The storage
        /// </summary>
        private readonly IUserPreferencesStorage _storage;

        /// <summary>
        /// The property warn user firmware update is recommended
        /// </summary>
        public static readonly string PropertyWarnUserFirmwareUpdateIsRecommended = nameof(WarnUserFirmwareUpdateIsRecommended);

        /// <summary>
        /// The property warn user software update is recommended
        /// </summary>
        public static readonly string PropertyWarnUserSoftwareUpdateIsRecommended = nameof(WarnUserSoftwareUpdateIsRecommended);

        /// <summary>
        /// The property display power meter controls
        /// </summary>
        public static readonly string PropertyDisplayPowerMeterControls = nameof(DisplayPowerMeterControls);

        /// <summary>
        /// The property clear power meter results on live
        /// </summary>
        public static readonly string PropertyClearPowerMeterResultsOnLive = nameof(ClearPowerMeterResultsOnLive);

        /// <summary>
        /// The property auto save
        /// </summary>
        public static readonly string PropertyAutoSave = nameof(AutoSave);

        /// <summary>
        /// The property auto save if fail
        /// </summary>
        public static readonly string PropertyAutoSaveIfFail = nameof(AutoSaveIfFail);

        /// <summary>
        /// The property auto save if pass
        /// </summary>
        public static readonly string PropertyAutoSaveIfPass = nameof(AutoSaveIfPass);

        /// <summary>
        /// The property auto create PDF
        /// </summary>
        public static readonly string PropertyAutoCreatePdf = nameof(AutoCreatePdf);

        /// <summary>
        /// The property default file folder
        /// </summary>
        public static readonly string PropertyDefaultFileFolder = nameof(DefaultFileFolder);

        /// <summary>
        /// The property type of the auto connect
        /// </summary>
        public static readonly string PropertyAutoConnectType = nameof(AutoConnectType);

        /// <summary>
        /// The property type of the auto navigate
        /// </summary>
        public static readonly string PropertyAutoNavigateType = nameof(AutoNavigateType);

        /// <summary>
        /// The property report file type
        /// </summary>
        public static readonly string PropertyReportFileType = nameof(ReportFileType);

        /// <summary>
        /// The property report sections
        /// </summary>
        public static readonly string PropertyReportSections = "ReportSections";

        /// <summary>
        /// The property high resolution
        /// </summary>
        public static readonly string PropertyHighResolution = nameof(HighResolution);

        /// <summary>
        /// The property stop on first fail
        /// </summary>
        public static readonly string PropertyStopOnFirstFail = nameof(StopOnFirstFail);

        /// <summary>
        /// The property include multi fiber overlay
        /// </summary>
        public static readonly string PropertyIncludeMultiFiberOverlay = nameof(IncludeMultiFiberOverlay);

        /// <summary>
        /// The property capture overview delay
        /// </summary>
        public static readonly string PropertyCaptureOverviewDelay = nameof(CaptureOverviewDelay);

        /// <summary>
        /// The property type of the mf connector tip
        /// </summary>
        public static readonly string PropertyMfConnectorTipType = nameof(MfConnectorTipType);

        /// <summary>
        /// The property type of the mf connector tip display
        /// </summary>
        public static readonly string PropertyMfConnectorTipTypeDisplay = nameof(MfConnectorTipTypeDisplay);

        #region Events

        /// <summary>
        /// Raised when [user preference saved].
        /// </summary>

        public event EventHandler UserPreferenceSaved;

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="UserPreferencesViewModel"/> class.
        /// </summary>
        /// <param name="storage">The storage.</param>

        public UserPreferencesViewModel(IUserPreferencesStorage storage)
        {
            // Edits reach this storage-owned model only through the Confirm methods and the Reset
            // and Cancel paths.
            _storage = storage;
            _model = _storage.UserPreferencesModel;
            Initialize();
            // The snapshot is taken after the view model is loaded and is the baseline Cancel
            // restores. InitializeViewModel retakes it.
            _originalModel = _model.Copy();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            InitializeGeneralPreferences();
            InitializeReportPreferences();
            InitializeMfConnectorPrefences();
        }

        /// <summary>
        /// Initializes the general preferences.
        /// </summary>

        public void InitializeGeneralPreferences()
        {
            WarnUserFirmwareUpdateIsRecommended = _model.WarnUserFirmwareUpdateIsRecommended;
            WarnUserSoftwareUpdateIsRecommended = _model.WarnUserSoftwareUpdateIsRecommended;
            DisplayPowerMeterControls = _model.DisplayPowerMeterControls;
            ClearPowerMeterResultsOnLive = _model.ClearPowerMeterResultsOnLive;
            AutoSave = _model.AutoSave;
            AutoSaveIfFail = _model.AutoSaveIfFail;
            AutoSaveIfPass = _model.AutoSaveIfPass;
            AutoCreatePdf = _model.AutoCreatePdf;
            DefaultFileFolder = _model.DefaultFileFolder;
            // The enums are exposed as int for binding and cast back unchanged in
            // ConfirmGeneralPreferences, so any int the view supplies is stored as is.
            AutoConnectType = (int) _model.AutoConnectType;
            AutoNavigateType = (int) _model.AutoNavigateType;
        }

        /// <summary>
        /// Confirms the general preferences.
        /// </summary>

        public void ConfirmGeneralPreferences()
        {
            _model.WarnUserFirmwareUpdateIsRecommended = WarnUserFirmwareUpdateIsRecommended;
            _model.WarnUserSoftwareUpdateIsRecommended = WarnUserSoftwareUpdateIsRecommended;
            _model.DisplayPowerMeterControls = DisplayPowerMeterControls;
            _model.ClearPowerMeterResultsOnLive = ClearPowerMeterResultsOnLive;
            _model.AutoSave = AutoSave;
            _model.AutoSaveIfFail = AutoSaveIfFail;
            _model.AutoSaveIfPass = AutoSaveIfPass;
            _model.AutoCreatePdf = AutoCreatePdf;
            _model.DefaultFileFolder = DefaultFileFolder;
            _model.AutoConnectType = (Ralsanex.Fip.Models.UserPreferences.AutoConnectType)AutoConnectType;
            _model.AutoNavigateType = (Ralsanex.Fip.Models.UserPreferences.AutoNavigateType)AutoNavigateType;
        }

        /// <summary>
        /// Initializes the report preferences.
        /// </summary>
        
        public void InitializeReportPreferences()
        {
            // This int is the file type selector value (Html 3, Mhtml 2, Xml 1, Pdf and anything
            // else 0). It is not the column index used by the section arrays.
            ReportFileType = GetReportFileTypeValue(_model.ReportFileType);
            InitializeReportSections();
        }

        /// <summary>
        /// Confirms the report preferences.
        /// </summary>
        
        public void ConfirmReportPreferences()
        {
            _model.ReportFileType = GetReportFileType(ReportFileType);
            var index = 0;
            // Column order Pdf 0, Html 1, Mhtml 2, Xml 3 must match the order in
            // InitializeReportSections, or sections land on the wrong format.
            _model.ReportSectionsPdf = GetReportSections(index++);
            _model.ReportSectionsHtml = GetReportSections(index++);
            _model.ReportSectionsMhtml = GetReportSections(index++);
            _model.ReportSectionsXml = GetReportSections(index);
        }

        /// <summary>
        /// Initializes the mf connector prefences.
        /// </summary>
        public void InitializeMfConnectorPrefences()
        {
            HighResolution = _model.HighResolution;
            StopOnFirstFail = _model.StopOnFirstFail;
            IncludeMultiFiberOverlay = _model.IncludeMultiFiberOverlay;
            // Held as text for free entry. ConfirmMfConnectorPrefences parses it back with a
            // fallback of 500.
            CaptureOverviewDelay = _model.CaptureOverviewDelay.ToString();
            // The display setter also assigns MfConnectorTipType. The next line then sets it again
            // from the model, and both values pass through the compatibility coercion.
            MfConnectorTipTypeDisplay = _model.MfConnectorTipTypeDisplay;
            MfConnectorTipType = _model.MfConnectorTipType;
        }

        /// <summary>
        /// Confirms the mf connector prefences.
        /// </summary>
        public void ConfirmMfConnectorPrefences()
        {
            _model.HighResolution = HighResolution;
            _model.StopOnFirstFail = StopOnFirstFail;
            _model.IncludeMultiFiberOverlay = IncludeMultiFiberOverlay;
            // Text that is not a number is stored as 500 rather than failing.
            _model.CaptureOverviewDelay = ConvertCaptureOverviewDelay(CaptureOverviewDelay);
            _model.MfConnectorTipTypeDisplay = MfConnectorTipTypeDisplay;
            _model.MfConnectorTipType = MfConnectorTipType;
        }

        /// <summary>
        /// Confirms this instance.
        /// </summary>

        public void Confirm()
        {
            // All three groups are written into the model before either save call, so both saves
            // see the complete set.
            ConfirmGeneralPreferences();
            ConfirmReportPreferences();
            ConfirmMfConnectorPrefences();
            
            _storage.SaveModel();
            _storage.Save();

            // Raised only after both saves have returned. An exception from either save skips it.
            UserPreferenceSaved?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>

        public void Reset()
        {
            // The Cancel snapshot is not touched, so Cancel after any reset restores the values
            // from before the reset.
            _model.RevertToFactorySettings();
            Initialize();
        }

        /// <summary>
        /// Resets the general.
        /// </summary>

        public void ResetGeneral()
        {
            _model.RevertGeneralPreferencesToFactorySettings();
            InitializeGeneralPreferences();
        }

        /// <summary>
        /// Resets the report.
        /// </summary>

        public void ResetReport()
        {
            _model.RevertReportPreferencesToFactorySettings();
            InitializeReportPreferences();
        }

        /// <summary>
        /// Resets the mf connector.
        /// </summary>
        public void ResetMfConnector()
        {
            _model.RevertMfConnectorPreferencesToFactorySettings();
            InitializeMfConnectorPrefences();
        }

        #endregion

        #region Cancel and Confirm

        /// <summary>
        /// Copy of the original model
        /// </summary>
        private UserPreferencesModel _originalModel;

        /// <summary>
        /// Initializes the view model.
        /// </summary>
        /// <remarks>Copies the original model in case it is canceled.</remarks>
        public void InitializeViewModel()
        {
            // Retakes the Cancel baseline from the model as it is now, including anything already
            // confirmed.
            _originalModel = _model.Copy();
        }

        /// <summary>
        /// Cancels this instance.
        /// </summary>

        public void Cancel()
        {
            // Every field is restored from the snapshot before its group is reloaded, because the
            // Initialize methods read only the model.
            _model.WarnUserFirmwareUpdateIsRecommended = _originalModel.WarnUserFirmwareUpdateIsRecommended;
            _model.WarnUserSoftwareUpdateIsRecommended = _originalModel.WarnUserSoftwareUpdateIsRecommended;
            _model.DisplayPowerMeterControls = _originalModel.DisplayPowerMeterControls;
            _model.ClearPowerMeterResultsOnLive = _originalModel.ClearPowerMeterResultsOnLive;
            _model.AutoSave = _originalModel.AutoSave;
            _model.AutoSaveIfFail = _originalModel.AutoSaveIfFail;
            _model.AutoSaveIfPass = _originalModel.AutoSaveIfPass;
            _model.AutoCreatePdf = _originalModel.AutoCreatePdf;
            _model.DefaultFileFolder = _originalModel.DefaultFileFolder;
            _model.AutoConnectType = _originalModel.AutoConnectType;
            _model.AutoNavigateType = _originalModel.AutoNavigateType;
            InitializeGeneralPreferences();

            _model.ReportFileType = _originalModel.ReportFileType;
            _model.ReportSectionsPdf = _originalModel.ReportSectionsPdf;
            _model.ReportSectionsHtml = _originalModel.ReportSectionsHtml;
            _model.ReportSectionsMhtml = _originalModel.ReportSectionsMhtml;
            _model.ReportSectionsXml = _originalModel.ReportSectionsXml;
            InitializeReportPreferences();

            _model.HighResolution = _originalModel.HighResolution;
            _model.StopOnFirstFail = _originalModel.StopOnFirstFail;
            _model.IncludeMultiFiberOverlay = _originalModel.IncludeMultiFiberOverlay;
            _model.CaptureOverviewDelay = _originalModel.CaptureOverviewDelay;
            _model.MfConnectorTipTypeDisplay = _originalModel.MfConnectorTipTypeDisplay;
            _model.MfConnectorTipType = _originalModel.MfConnectorTipType;
            InitializeMfConnectorPrefences();
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Determines whether connector tip is three step trigger connector tip.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if is three step trigger connector tip; otherwise, <c>false</c>.
        /// </returns>
        public bool IsThreeStepTriggerConnectorTip()
        {
            // Based on the displayed tip type, which is not coerced by MF compatibility.
            return MfConnectorTipTypeDisplay == MfConnectorTipType.ThreeStep;
        }

        /// <summary>
        /// Gets the value of the high resolution value
        /// </summary>
        /// <returns>System.Int32.</returns>

        public int GetHighResolutionValue()
        {
            return HighResolution ? 1 : 0;
        }

        /// <summary>
        /// Gets the value of the auto save value
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetAutoSaveValue()
        {
            // AutoSave (3) takes precedence over AutoSaveIfFail (2), which takes precedence over
            // AutoSaveIfPass (1). For example, IfFail and IfPass both set give 2, and none set
            // gives 0.
            if (AutoSave)
            {
                return 3;
            }
            if (AutoSaveIfFail)
            {
                return 2;
            }
            return AutoSaveIfPass ? 1 : 0;
        }

        /// <summary>
        /// Gets the value of the report file type value
        /// </summary>
        /// <param name="reportFileType">Type of the report file.</param>
        /// <returns>System.Int32.</returns>
        private int GetReportFileTypeValue(ReportFileType reportFileType)
        {
            // Inverse of GetReportFileType. A round trip maps any type other than Html, Mhtml and
            // Xml to Pdf.
            switch (reportFileType)
            {
                case Ralsanex.Fip.Models.UserPreferences.ReportFileType.Html:
                    return 3;
                case Ralsanex.Fip.Models.UserPreferences.ReportFileType.Mhtml:
                    return 2;
                case Ralsanex.Fip.Models.UserPreferences.ReportFileType.Xml:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Gets the type of the report file
        /// </summary>
        /// <param name="reportFileTypeValue">The report file type value.</param>
        /// <returns>ReportFileType.</returns>
        private ReportFileType GetReportFileType(int reportFileTypeValue)
        {
            switch (reportFileTypeValue)
            {
                case 3:
                    return Ralsanex.Fip.Models.UserPreferences.ReportFileType.Html;
                case 2:
                    return Ralsanex.Fip.Models.UserPreferences.ReportFileType.Mhtml;
                case 1:
                    return Ralsanex.Fip.Models.UserPreferences.ReportFileType.Xml;
                default:
                    return Ralsanex.Fip.Models.UserPreferences.ReportFileType.Pdf;
            }
        }

        /// <summary>
        /// Initializes the report sections.
        /// </summary>

        private void InitializeReportSections()
        {
            // One column per report format. Indices 0 to 3 are written below, so ReportFileType
            // needs at least five names for the arrays to hold them.
            var variant = Enum.GetNames(typeof(ReportFileType)).Length - 1;
            // Fresh arrays drop flags from an earlier load, and each setter raises the shared
            // ReportSections notification.
            ReportSectionsGraphics = new bool[variant];
            ReportSectionsGeneral = new bool[variant];
            ReportSectionsIdentifiers = new bool[variant];
            ReportSectionsLocation = new bool[variant];
            ReportSectionsTestParameters = new bool[variant];
            ReportSectionsResults = new bool[variant];
            ReportSectionsPmResults = new bool[variant];
            // None and All are visited too. None never passes the bit test, and All matches no
            // case in the switch, so neither sets anything itself.
            foreach (ReportSection reportSection in Enum.GetValues(typeof(ReportSection)))
            {
                // The column counter restarts for every section, walking Pdf, Html, Mhtml and Xml
                // in the same order as ConfirmReportPreferences.
                var reportFileType = 0;
                InitializeReportSections(reportSection, _model.ReportSectionsPdf, reportFileType++);
                InitializeReportSections(reportSection, _model.ReportSectionsHtml, reportFileType++);
                InitializeReportSections(reportSection, _model.ReportSectionsMhtml, reportFileType++);
                InitializeReportSections(reportSection, _model.ReportSectionsXml, reportFileType);
            }
        }

        /// <summary>
        /// Initializes the report sections.
        /// </summary>
        /// <param name="reportSection">The report section.</param>
        /// <param name="reportSections">The report sections.</param>
        /// <param name="reportFileType">Type of the report file.</param>

        private void InitializeReportSections(ReportSection reportSection, ReportSection reportSections, int reportFileType)
        {
            // A stored value sets each single section whose bit it contains, so a stored
            // combination expands into individual flags.
            if ((reportSections & reportSection) != 0)
            {
                switch (reportSection)
                {
                    case ReportSection.General:
                        ReportSectionsGeneral[reportFileType] = true;
                        break;

                    case ReportSection.Location:
                        ReportSectionsLocation[reportFileType] = true;
                        break;

                    case ReportSection.Identifiers:
                        ReportSectionsIdentifiers[reportFileType] = true;
                        break;

                    case ReportSection.Results:
                        ReportSectionsResults[reportFileType] = true;
                        break;

                    case ReportSection.PmResults:
                        ReportSectionsPmResults[reportFileType] = true;
                        break;

                    case ReportSection.Graphics:
                        ReportSectionsGraphics[reportFileType] = true;
                        break;

                    case ReportSection.TestParameters:
                        ReportSectionsTestParameters[reportFileType] = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the report sections.
        /// </summary>
        /// <param name="reportFileType">Type of the report file.</param>
        /// <returns>ReportSection.</returns>

        private ReportSection GetReportSections(int reportFileType)
        {
            // When every section is ticked, the stored value is All rather than the OR of the
            // seven flags.
            if(ReportSectionsGeneral[reportFileType] && ReportSectionsIdentifiers[reportFileType] && 
                ReportSectionsLocation[reportFileType] && ReportSectionsTestParameters[reportFileType] && 
                ReportSectionsResults[reportFileType] && ReportSectionsPmResults[reportFileType] && 
                ReportSectionsGraphics[reportFileType])
            {
                return ReportSection.All;
            }

            // Stays null until a section is ticked, so a column with nothing ticked is stored as
            // None.
            ReportSection? reportSections = null;
            if (ReportSectionsGeneral[reportFileType])
            {
                reportSections = reportSections == null ? ReportSection.General : reportSections | ReportSection.General;
            }
            if (ReportSectionsGraphics[reportFileType])
            {
                reportSections = reportSections == null ? ReportSection.Graphics : reportSections | ReportSection.Graphics; ;
            }
            if (ReportSectionsIdentifiers[reportFileType])
            {
                reportSections = reportSections == null ? ReportSection.Identifiers : reportSections | ReportSection.Identifiers; ;
            }
            if (ReportSectionsLocation[reportFileType])
            {
                reportSections = reportSections == null ? ReportSection.Location : reportSections | ReportSection.Location; ;
            }
            if (ReportSectionsPmResults[reportFileType])
            {
                reportSections = reportSections == null ? ReportSection.PmResults : reportSections | ReportSection.PmResults; ;
            }
            if (reportSectionsResults[reportFileType])
            {
                reportSections = reportSections == null ? ReportSection.Results : reportSections | ReportSection.Results; ;
            }
            if (ReportSectionsTestParameters[reportFileType])
            {
                reportSections = reportSections == null ? ReportSection.TestParameters : reportSections | ReportSection.TestParameters; ;
            }
            return reportSections ?? ReportSection.None;
        }

        /// <summary>
        /// Converts the capture overview delay.
        /// </summary>
        /// <param name="delay">The delay.</param>
        /// <returns>A delay value amount in time ms.</returns>
        /// <remarks>This is wrapped to convert the string to int to prevent a crash if the entry is not a valid number.</remarks>
        public int ConvertCaptureOverviewDelay(string delay)
        {
            // Text that is not a valid int, including null, empty or out of range, gives 500.
            // Other values pass through: "750" gives 750 and "-5" gives -5.
            if (!int.TryParse(delay, out var time))
            {
                return 500;
            }
            return time;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether [Warn User Firmware Update Is Recommended]
        /// </summary>
        public bool WarnUserFirmwareUpdateIsRecommended
        {
            get { return warnUserFirmwareUpdateIsRecommended; }
            set { this.ChangeProperty(PropertyWarnUserFirmwareUpdateIsRecommended, value, ref warnUserFirmwareUpdateIsRecommended); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [warn user software update is recommended].
        /// </summary>

        public bool WarnUserSoftwareUpdateIsRecommended
        {
            get { return warnUserSoftwareUpdateIsRecommended; }
            set { this.ChangeProperty(PropertyWarnUserSoftwareUpdateIsRecommended, value, ref warnUserSoftwareUpdateIsRecommended); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [display power meter controls].
        /// </summary>
        public bool DisplayPowerMeterControls
        {
            get { return displayPowerMeterControls; }
            set { this.ChangeProperty(PropertyDisplayPowerMeterControls, value, ref displayPowerMeterControls); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [clear power meter results on live].
        /// </summary>
        public bool ClearPowerMeterResultsOnLive
        {
            get { return clearPowerMeterResultsOnLive; }
            set { this.ChangeProperty(PropertyClearPowerMeterResultsOnLive, value, ref clearPowerMeterResultsOnLive); }
        }

        /// <summary>
        /// Gets or sets the automatic Connect type.
        /// </summary>
        public int AutoConnectType
        {
            get { return autoConnectType; }
            set { this.ChangeProperty(PropertyAutoConnectType, value, ref autoConnectType); }
        }

        /// <summary>
        /// Gets or sets the default file folder.
        /// </summary>
        public string DefaultFileFolder
        {
            get { return defaultFileFolder; }
            set { this.ChangeProperty(PropertyDefaultFileFolder, value, ref defaultFileFolder); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [automatic save].
        /// </summary>
        public bool AutoSave
        {
            get { return autoSave; }
            set { this.ChangeProperty(PropertyAutoSave, value, ref autoSave); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [automatic save if fail].
        /// </summary>
        public bool AutoSaveIfFail
        {
            get { return autoSaveIfFail; }
            set { this.ChangeProperty(PropertyAutoSaveIfFail, value, ref autoSaveIfFail); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [automatic save if pass].
        /// </summary>
        public bool AutoSaveIfPass
        {
            get { return autoSaveIfPass; }
            set { this.ChangeProperty(PropertyAutoSaveIfPass, value, ref autoSaveIfPass); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [automatic create PDF].
        /// </summary>
        public bool AutoCreatePdf
        {
            get { return autoCreatePdf; }
            set { this.ChangeProperty(PropertyAutoCreatePdf, value, ref autoCreatePdf); }
        }

        /// <summary>
        /// Gets or sets the type of the report file.
        /// </summary>
        public int ReportFileType
        {
            get { return reportFileType; }
            set { this.ChangeProperty(PropertyReportFileType, value, ref reportFileType); }
        }

        /// <summary>
        /// Gets or sets the report sections general.
        /// </summary>
        public bool[] ReportSectionsGeneral
        {
            get { return reportSectionsGeneral; }
            // All seven section arrays raise the same ReportSections name, so a view bound to any
            // of them is notified when any one changes.
            set { this.ChangeProperty(PropertyReportSections, value, ref reportSectionsGeneral); }
        }

        /// <summary>
        /// Gets or sets the report sections location.
        /// </summary>
        public bool[] ReportSectionsLocation
        {
            get { return reportSectionsLocation; }
            set { this.ChangeProperty(PropertyReportSections, value, ref reportSectionsLocation); }
        }

        /// <summary>
        /// Gets or sets the report sections identifiers.
        /// </summary>
        public bool[] ReportSectionsIdentifiers
        {
            get { return reportSectionsIdentifiers; }
            set { this.ChangeProperty(PropertyReportSections, value, ref reportSectionsIdentifiers); }
        }

        /// <summary>
        /// Gets or sets the report sections test parameters.
        /// </summary>
        public bool[] ReportSectionsTestParameters
        {
            get { return reportSectionsTestParameters; }
            set { this.ChangeProperty(PropertyReportSections, value, ref reportSectionsTestParameters); }
        }

        /// <summary>
        /// Gets or sets the report sections results.
        /// </summary>
        public bool[] ReportSectionsResults
        {
            get { return reportSectionsResults; }
            set { this.ChangeProperty(PropertyReportSections, value, ref reportSectionsResults); }
        }

        /// <summary>
        /// Gets or sets the report sections pm results.
        /// </summary>
        public bool[] ReportSectionsPmResults
        {
            get { return reportSectionsPmResults; }
            set { this.ChangeProperty(PropertyReportSections, value, ref reportSectionsPmResults); }
        }

        /// <summary>
        /// Gets or sets the report sections graphics
        /// </summary>
        public bool[] ReportSectionsGraphics
        {
            get { return reportSectionsGraphics; }
            set { this.ChangeProperty(PropertyReportSections, value, ref reportSectionsGraphics); }
        }

        /// <summary>
        /// Gets or sets the type of the automatic navigate.
        /// </summary>
        public int AutoNavigateType
        {
            get { return autoNavigateType; }
            set { this.ChangeProperty(PropertyAutoNavigateType, value, ref autoNavigateType); }
        }

        /// <summary>
        /// Gets or sets the type of the mf connector tip.
        /// </summary>
        public MfConnectorTipType MfConnectorTipType
        {
            get { return mfConnectorTipType; }
            // Private, so it is assigned only through the display setter and
            // InitializeMfConnectorPrefences.
            private set
            {
                // Unless the model reports full MF compatibility, the requested value is ignored:
                // IsA forces ThreeStep, and any other state forces TwoStep.
                if (_model.MfCompatibility != MfCompatibility.Yes)
                {
                    value = _model.MfCompatibility == MfCompatibility.IsA
                        ? MfConnectorTipType.ThreeStep
                        : MfConnectorTipType.TwoStep;
                }
                this.ChangeProperty(PropertyMfConnectorTipType, value, ref mfConnectorTipType);
            }
        }

        /// <summary>
        /// Gets or sets the type of the mf connector tip display.
        /// </summary>
        public MfConnectorTipType MfConnectorTipTypeDisplay
        {
            get { return mfConnectorTipTypeDisplay; }
            // The value goes through the coerced MfConnectorTipType first, while the display field
            // keeps the uncoerced value, so the two can differ.
            set { MfConnectorTipType = value; this.ChangeProperty(PropertyMfConnectorTipTypeDisplay, value, ref mfConnectorTipTypeDisplay); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [high resolution].
        /// </summary>
        public bool HighResolution
        {
            get { return highResolution; }
            set { this.ChangeProperty(PropertyHighResolution, value, ref highResolution); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [stop on first fail].
        /// </summary>
        public bool StopOnFirstFail
        {
            get { return stopOnFirstFail; }
            set { this.ChangeProperty(PropertyStopOnFirstFail, value, ref stopOnFirstFail); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [include multi fiber overlay].
        /// </summary>
        public bool IncludeMultiFiberOverlay
        {
            get { return includeMultiFiberOverlay; }
            set { this.ChangeProperty(PropertyIncludeMultiFiberOverlay, value, ref includeMultiFiberOverlay); }
        }

        /// <summary>
        /// Gets or sets the capture overview delay.
        /// </summary>
        public string CaptureOverviewDelay
        {
            get { return captureOverviewDelay; }
            set { this.ChangeProperty(PropertyCaptureOverviewDelay, value, ref captureOverviewDelay); }
        }

        /// <summary>
        /// Gets or sets the index of the selected tab.
        /// </summary>
        /// <value>The index of the selected tab.</value>

        public int SelectedTab { get; set; }
        #endregion
    }
}
