/*
 * Holds the user preferences as a UserPreferencesModel that the caller passes to Load. Each
 * preference has its own Change method, and there are two save operations: Save and SaveModel.
 */
namespace Ralsanex.Fip.Models.UserPreferences
{
    public interface IUserPreferencesStorage
    {
        void Load(UserPreferencesModel userPreferencesModel);

        UserPreferencesModel UserPreferencesModel { get; }
        
        void Save();
        
        void SaveModel();

        void ChangeAnalytics(bool value);

        void ChangeAutoConnectType(AutoConnectType value);

        /// <summary>
        /// Unlike the other choice settings, the navigate type is passed as a plain int. It lines
        /// up with AutoNavigateType, where 0 is Never, 1 is Always and 2 is OnlyOnPass.
        /// </summary>
        void ChangeAutoNavigateType(int value);

        void ChangeAutoCreatePdf(bool value);

        void ChangeAutoSave(bool value);

        void ChangeAutoSaveIfFail(bool value);

        void ChangeAutoSaveIfPass(bool value);

        void ChangeCaptureOverviewDelay(int value);

        void ChangeClearPowerMeterResultsOnLive(bool value);

        void ChangeDefaultFileFolder(string value);

        void ChangeDisplayAnalysisError(bool value);

        void ChangeDisplayPowerMeterControls(bool value);

        void ChangeHighResolution(bool value);

        void ChangeIncludeMultiFiberOverlay(bool value);

        void ChangeLocation(bool value);

        void ChangeMfConnectorTipType(MfConnectorTipType value);

        void ChangePreferredFileFormat(string value);

        void ChangeReportFileType(ReportFileType value);

        /// <summary>
        /// Each report format has its own ReportSection flags, so each format can include different
        /// sections. For example, Results | Graphic is 8 + 32 = 40.
        /// </summary>
        void ChangeReportSectionsPdf(ReportSection value);

        void ChangeReportSectionsHtml(ReportSection value);

        void ChangeReportSectionsMhtml(ReportSection value);

        void ChangeReportSectionsXml(ReportSection value);

        void ChangeStopOnFirstFail(bool value);

        void ChangeWarnUserFirmwareUpdateIsRecommended(bool value);

        void ChangeWarnUserSoftwareUpdateIsRecommended(bool value);
    }
}
