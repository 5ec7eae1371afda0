/*
 * Loads a set of user preferences from a preferences repository into a UserPreferencesModel and
 * writes changes back, one named field at a time. Initialize picks the repository and the
 * preference-set name that every read and write is keyed under. Load must run first, because it is
 * the only place UserPreferencesModel gets assigned, and each Change method and SaveModel
 * dereference it. Each Change method writes a single field through the repository and mirrors the
 * value into the model. SaveModel writes every field at once. Save only asks the repository to
 * persist its settings.
 */
using Ralsanex.Fip.Models.UserPreferences;

namespace Ralsanex.Fip.Api.Serialization.UserPreferences
{
    public class UserPrefsStorage : IUserPreferencesStorage
    {
        /// <summary>
        /// Holds the same instance passed to Load, not a copy, so every Change method mutates the
        /// caller's model directly.
        /// </summary>
        public UserPreferencesModel UserPreferencesModel { get; private set; }

        private IPreferencesRepository _preferencesRepository;

        /// <summary>
        /// Group name passed as the first argument to every ReadPreference and WritePreference
        /// call, so it scopes all the field keys below.
        /// </summary>
        private string _preferencesName;

        public UserPrefsStorage(IPreferencesRepository preferencesRepository)
        {
            _preferencesRepository = preferencesRepository;
            // Until Initialize is called, reads and writes go under an empty group name.
            _preferencesName = string.Empty;
        }

        /// <summary>
        /// Replaces the repository given to the constructor as well as the group name, so calling
        /// this after Load redirects later writes to a different store or group.
        /// </summary>
        public void Initialize(IPreferencesRepository preferencesRepository, string preferencesName)
        {
            _preferencesRepository = preferencesRepository;
            _preferencesName = preferencesName;
        }

        /// <summary>
        /// Every field is read with its own default, and the generic type is inferred from that
        /// default's static type. For example, 500 makes CaptureOverviewDelay an int read and ""
        /// makes the format a string read. Changing a default's literal type therefore changes the
        /// type requested from the repository.
        /// </summary>
        public void Load(UserPreferencesModel userPreferencesModel)
        {
            UserPreferencesModel = userPreferencesModel;

            UserPreferencesModel.Analytics = ReadInfo("Analytics", true);
            // The stored key name differs from the model property here ("AutoCreateReport" versus
            // AutoCreatePdf). Several fields below do the same, so renaming a property must not
            // change its key string.
            UserPreferencesModel.AutoCreatePdf = ReadInfo("AutoCreateReport", false);
            UserPreferencesModel.AutoSave = ReadInfo("AutoSave", false);
            UserPreferencesModel.AutoSaveIfFail = ReadInfo("AutoSaveIfFail", false);
            UserPreferencesModel.AutoSaveIfPass = ReadInfo("AutoSaveIfPass", false);
            UserPreferencesModel.DisplayAnalysisError = ReadInfo("DisplayAnalysisError", true);
            UserPreferencesModel.Location = ReadInfo("Location", false);
            UserPreferencesModel.PreferredSharingFileFormat = ReadInfo("PreferredFileFormat", "");
            UserPreferencesModel.StopOnFirstFail = ReadInfo("StopOnFirstFail", false);
            UserPreferencesModel.HighResolution = ReadInfo("HighResolution", false);

            UserPreferencesModel.AutoConnectType = ReadInfo("AutoConnectType", AutoConnectType.All);
            UserPreferencesModel.LastUsedFipSerialNumber = ReadInfo("LastUsedFipSerialNumber", "");

            UserPreferencesModel.CaptureOverviewDelay = ReadInfo("CaptureOverviewDelay", 500);

            UserPreferencesModel.ClearPowerMeterResultsOnLive = ReadInfo("ClearPowerMeterResultsOnLive", true);
            UserPreferencesModel.DisplayPowerMeterControls = ReadInfo("DisplayPowerMeterControls", true);
            UserPreferencesModel.IncludeMultiFiberOverlay = ReadInfo("IncludeMultiFiberOverlay", true);

            UserPreferencesModel.MfConnectorTipTypeDisplay = ReadInfo("MfConnectorTipType", MfConnectorTipType.Facing);

            UserPreferencesModel.ReportFileType = ReadInfo("ReportFileType", ReportFileType.Pdf);
            
            //legacy support
            if (UserPreferencesModel.ReportFileType == ReportFileType.Mhtml
                || UserPreferencesModel.ReportFileType == ReportFileType.Xml
                || UserPreferencesModel.ReportFileType == ReportFileType.Unknown)
            {
                // Stored values of Mhtml, Xml or Unknown are mapped to Pdf in the model only. The
                // stored value stays as it was until a Change call or SaveModel writes it back.
                UserPreferencesModel.ReportFileType = ReportFileType.Pdf;
            }

            // The PDF sections use the unsuffixed key "ReportSections", while the other formats
            // append their format name. All four share the same default, the value 127 cast to
            // ReportSection.
            UserPreferencesModel.ReportSectionsPdf = ReadInfo("ReportSections", (ReportSection)127);
            UserPreferencesModel.ReportSectionsHtml = ReadInfo("ReportSectionsHtml", (ReportSection)127);
            UserPreferencesModel.ReportSectionsMhtml = ReadInfo("ReportSectionsMhtml", (ReportSection)127);
            UserPreferencesModel.ReportSectionsXml = ReadInfo("ReportSectionsXml", (ReportSection)127);

            UserPreferencesModel.WarnUserFirmwareUpdateIsRecommended = ReadInfo("WarnUserFirmwareUpdateIsRecommended", true);
            UserPreferencesModel.WarnUserSoftwareUpdateIsRecommended = ReadInfo("WarnUserSoftwareUpdateIsRecommended", true);

            // Copies the loaded display value into MfConnectorTipType once at load time.
            // ChangeMfConnectorTipType later updates only MfConnectorTipTypeDisplay.
            UserPreferencesModel.MfConnectorTipType = UserPreferencesModel.MfConnectorTipTypeDisplay;

            UserPreferencesModel.DefaultFileFolder = ReadInfo("DefaultFileFolder", string.Empty);
            // A null or empty folder, whether missing or stored empty, is replaced by whatever the
            // model's SetDefaultFolder assigns. That replacement is not written back here.
            if (string.IsNullOrEmpty(UserPreferencesModel.DefaultFileFolder))
            {
                UserPreferencesModel.SetDefaultFolder();
            }

            // The value is read as an int with default 0 and then cast, so any stored integer
            // becomes an AutoNavigateType even if it matches no named member.
            UserPreferencesModel.AutoNavigateType = (AutoNavigateType)ReadInfo("AutoNavigateType", 0);
        }

        /// <summary>
        /// Only calls SaveSettings on the repository. The Change methods and SaveModel write
        /// through WritePreference separately, so this is the step that follows them.
        /// </summary>
        public void Save()
        {
            _preferencesRepository.SaveSettings();
        }


        /// <summary>
        /// Each Change method writes to the repository first and assigns the model from SaveInfo's
        /// return value. If the write throws, the model keeps its old value.
        /// </summary>
        public void ChangeAnalytics(bool value)
        {
            UserPreferencesModel.Analytics = SaveInfo("Analytics", value);
        }

        public void ChangeAutoCreatePdf(bool value)
        {
            UserPreferencesModel.AutoCreatePdf = SaveInfo("AutoCreateReport", value);
        }

        public void ChangeAutoSave(bool value)
        {
            UserPreferencesModel.AutoSave = SaveInfo("AutoSave", value);
        }

        public void ChangeAutoSaveIfFail(bool value)
        {
            UserPreferencesModel.AutoSaveIfFail = SaveInfo("AutoSaveIfFail", value);
        }

        public void ChangeAutoSaveIfPass(bool value)
        {
            UserPreferencesModel.AutoSaveIfPass = SaveInfo("AutoSaveIfPass", value);
        }

        public void ChangeDisplayAnalysisError(bool value)
        {
            UserPreferencesModel.DisplayAnalysisError = SaveInfo("DisplayAnalysisError", value);
        }

        public void ChangeLocation(bool value)
        {
            UserPreferencesModel.Location = SaveInfo("Location", value);
        }

        public void ChangePreferredFileFormat(string value)
        {
            UserPreferencesModel.PreferredSharingFileFormat = SaveInfo("PreferredFileFormat", value);
        }

        public void ChangeHighResolution(bool value)
        {
            UserPreferencesModel.HighResolution = SaveInfo("HighResolution", value);
        }

        public void ChangeStopOnFirstFail(bool value)
        {
            UserPreferencesModel.StopOnFirstFail = SaveInfo("StopOnFirstFail", value);
        }

        public void ChangeAutoConnectType(AutoConnectType value)
        {
            UserPreferencesModel.AutoConnectType = SaveInfo("AutoConnectType", value);
        }

        public void ChangeCaptureOverviewDelay(int value)
        {
            UserPreferencesModel.CaptureOverviewDelay = SaveInfo("CaptureOverviewDelay", value);
        }

        public void ChangeClearPowerMeterResultsOnLive(bool value)
        {
            UserPreferencesModel.ClearPowerMeterResultsOnLive = SaveInfo("ClearPowerMeterResultsOnLive", value);
        }

        public void ChangeDisplayPowerMeterControls(bool value)
        {
            UserPreferencesModel.DisplayPowerMeterControls = SaveInfo("DisplayPowerMeterControls", value);
        }

        public void ChangeIncludeMultiFiberOverlay(bool value)
        {
            UserPreferencesModel.IncludeMultiFiberOverlay = SaveInfo("IncludeMultiFiberOverlay", value);
        }

        public void ChangeWarnUserFirmwareUpdateIsRecommended(bool value)
        {
            UserPreferencesModel.WarnUserFirmwareUpdateIsRecommended = SaveInfo("WarnUserFirmwareUpdateIsRecommended", value);
        }

        public void ChangeWarnUserSoftwareUpdateIsRecommended(bool value)
        {
            UserPreferencesModel.WarnUserSoftwareUpdateIsRecommended = SaveInfo("WarnUserSoftwareUpdateIsRecommended", value);
        }

        /// <summary>
        /// The value goes under the "MfConnectorTipType" key but is assigned to
        /// MfConnectorTipTypeDisplay, matching what Load reads into that property.
        /// </summary>
        public void ChangeMfConnectorTipType(MfConnectorTipType value)
        {
            UserPreferencesModel.MfConnectorTipTypeDisplay = SaveInfo("MfConnectorTipType", value);
        }

        public void ChangeReportFileType(ReportFileType value)
        {
            UserPreferencesModel.ReportFileType = SaveInfo("ReportFileType", value);
        }

        public void ChangeReportSectionsPdf(ReportSection value)
        {
            UserPreferencesModel.ReportSectionsPdf = SaveInfo("ReportSections", value);
        }

        public void ChangeReportSectionsHtml(ReportSection value)
        {
            UserPreferencesModel.ReportSectionsHtml = SaveInfo("ReportSectionsHtml", value);
        }

        public void ChangeReportSectionsMhtml(ReportSection value)
        {
            UserPreferencesModel.ReportSectionsMhtml = SaveInfo("ReportSectionsMhtml", value);
        }

        public void ChangeReportSectionsXml(ReportSection value)
        {
            UserPreferencesModel.ReportSectionsXml = SaveInfo("ReportSectionsXml", value);
        }

        public void ChangeDefaultFileFolder(string value)
        {
            UserPreferencesModel.DefaultFileFolder = SaveInfo("DefaultFileFolder", value);
        }

        /// <summary>
        /// Takes a raw int, writes it as an int, and casts it for the model, so the stored form
        /// matches the int read in Load.
        /// </summary>
        public void ChangeAutoNavigateType(int value)
        {
            UserPreferencesModel.AutoNavigateType = (AutoNavigateType)SaveInfo("AutoNavigateType", value);
        }

        /// <summary>
        /// Passes the default straight through to the repository's ReadPreference along with the
        /// current group name. How a missing field is resolved is left to the repository.
        /// </summary>
        private T ReadInfo<T>(string fieldName, T defaultValue)
        {
            return _preferencesRepository.ReadPreference<T>(_preferencesName, fieldName, defaultValue);
        }

        /// <summary>
        /// Returns its argument unchanged so callers can write and assign the model in a single
        /// expression.
        /// </summary>
        private T SaveInfo<T>(string fieldName, T value)
        {
            _preferencesRepository.WritePreference<T>(_preferencesName, fieldName, value);
            return value;
        }

        /// <summary>
        /// Writes every field of the current model using the same keys Load reads. Unlike the
        /// Change methods, it never modifies the model.
        /// </summary>
        public void SaveModel()
        {
            SaveInfo("Analytics", UserPreferencesModel.Analytics);
            SaveInfo("AutoCreateReport", UserPreferencesModel.AutoCreatePdf);
            SaveInfo("AutoSave", UserPreferencesModel.AutoSave);
            SaveInfo("AutoSaveIfFail", UserPreferencesModel.AutoSaveIfFail);
            SaveInfo("AutoSaveIfPass", UserPreferencesModel.AutoSaveIfPass);
            SaveInfo("DisplayAnalysisError", UserPreferencesModel.DisplayAnalysisError);
            SaveInfo("Location", UserPreferencesModel.Location);
            SaveInfo("PreferredFileFormat", UserPreferencesModel.PreferredSharingFileFormat);
            SaveInfo("HighResolution", UserPreferencesModel.HighResolution);
            SaveInfo("StopOnFirstFail", UserPreferencesModel.StopOnFirstFail);

            SaveInfo("AutoConnectType", UserPreferencesModel.AutoConnectType);
            // LastUsedFipSerialNumber has no Change method, so this is the only place it is
            // written in this class.
            SaveInfo("LastUsedFipSerialNumber", UserPreferencesModel.LastUsedFipSerialNumber);

            SaveInfo("CaptureOverviewDelay", UserPreferencesModel.CaptureOverviewDelay);

            SaveInfo("ClearPowerMeterResultsOnLive", UserPreferencesModel.ClearPowerMeterResultsOnLive);
            SaveInfo("DisplayPowerMeterControls", UserPreferencesModel.DisplayPowerMeterControls);
            SaveInfo("IncludeMultiFiberOverlay", UserPreferencesModel.IncludeMultiFiberOverlay);

            SaveInfo("WarnUserFirmwareUpdateIsRecommended", UserPreferencesModel.WarnUserFirmwareUpdateIsRecommended);
            SaveInfo("WarnUserSoftwareUpdateIsRecommended", UserPreferencesModel.WarnUserSoftwareUpdateIsRecommended);

            // Writes the display value under "MfConnectorTipType", the same pairing used by Load
            // and ChangeMfConnectorTipType.
            SaveInfo("MfConnectorTipType", UserPreferencesModel.MfConnectorTipTypeDisplay);

            SaveInfo("ReportFileType", UserPreferencesModel.ReportFileType);
            SaveInfo("ReportSections", UserPreferencesModel.ReportSectionsPdf);
            SaveInfo("ReportSectionsHtml", UserPreferencesModel.ReportSectionsHtml);
            SaveInfo("ReportSectionsMhtml", UserPreferencesModel.ReportSectionsMhtml);
            SaveInfo("ReportSectionsXml", UserPreferencesModel.ReportSectionsXml);

            SaveInfo("DefaultFileFolder", UserPreferencesModel.DefaultFileFolder);

            // The enum is passed without a cast, so the generic type here is AutoNavigateType,
            // whereas Load reads the field as an int.
            SaveInfo("AutoNavigateType", UserPreferencesModel.AutoNavigateType);
        }
    } 
}
