/*
 * Declares where the application keeps its data as read-only strings: data, log, temporary, key
 * and import/export folders, settings and cache files, and one file extension. It also declares a
 * parameterless Initialize method.
 */
namespace Ralsanex.Fip.Models.Services
{
    public interface IFilesInfo
    {
        string DefaultDataFolder { get; }

        string LogFolder { get; }

        string ImportedTestConfigsFilePath { get; }

        string ProbesSettingsFilePath { get; }

        string IdentificationSettingsFilePath { get; }

        string UserPreferencesSettingsFilePath { get; }

        string TestConfigurationsCacheFilePath { get; }

        string ProbeEngineeringFilePath{ get; }

        string ProbeDeviceInfoFilePath { get; }

        string CMax2FileExtension { get; }

        string TmpDirectoryPath { get; }

        string CacheDatabaseFilePath { get; }

        string TestConfigurationImportExportFolder { get; }

        string FipKeyDirectoryPath { get; }

        void Initialize();

    }
}
