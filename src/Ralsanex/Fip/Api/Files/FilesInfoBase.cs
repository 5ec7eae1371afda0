/*
 * Holds the file and folder paths the app uses. The settings files get fixed names inside the
 * private documents folder, and the cache database gets a fixed name inside the cache folder.
 * LogFolder, FipKeyDirectoryPath, ProbeEngineeringFilePath and ProbeDeviceInfoFilePath return the
 * private folder itself. Initialize creates the default data folder, and a subclass can call
 * ChangePrivateDocumentFolder to move the existing settings files into a new folder and repoint
 * their paths.
 */
using Ralsanex.Fip.Models.Services;
using System.IO;

namespace Ralsanex.Fip.Api.Files
{
    public abstract class FilesInfoBase : IFilesInfo
    {
        private string _privatesDocumentsDirectoryPath;

        public abstract string TestConfigurationImportExportFolder { get; }

        public string PublicDocumentsDirectoryPath { get; private set; }

        public string TmpDirectoryPath { get; private set; }

        public string CacheDirectoryPath { get; private set; }

        public string CacheDatabaseFilePath { get; private set; }

        public string FipKeyDirectoryPath
        {
            get { return _privatesDocumentsDirectoryPath; }
        }



        /// <summary>
        /// Paths are computed once here; for a private folder named Docs, ProbesSettingsFilePath
        /// becomes Path.Combine("Docs", "Probes.cfgcmax").
        /// </summary>
        protected FilesInfoBase(string privateDocumentsFolder, string publicDocumentFolder, string cacheFolder, string tmpFolder, string cmax2FilesRepository)
        {
            _privatesDocumentsDirectoryPath = privateDocumentsFolder;
            PublicDocumentsDirectoryPath = publicDocumentFolder;
            CacheDirectoryPath = cacheFolder;
            TmpDirectoryPath = tmpFolder;
            DefaultDataFolder = cmax2FilesRepository;
            ProbesSettingsFilePath = GetProbesPath(_privatesDocumentsDirectoryPath);
            IdentificationSettingsFilePath = GetIdentificationPath(_privatesDocumentsDirectoryPath);
            UserPreferencesSettingsFilePath = GetUserPreferencesPath(_privatesDocumentsDirectoryPath);
            TestConfigurationsCacheFilePath = GetTestConfigPath(_privatesDocumentsDirectoryPath);
            ImportedTestConfigsFilePath = GetImportedTestConfigsFilePath(_privatesDocumentsDirectoryPath);

            string cacheDbFileName = "archiveFileCache.db";
            // Fixed at construction; a later change of the private folder does not touch the cache
            // database path.
            CacheDatabaseFilePath = Path.Combine(CacheDirectoryPath, cacheDbFileName);
        }

        private string GetProbesPath(string baseFolder)
        {
            return Path.Combine(baseFolder, "Probes.cfgcmax");
        }


        private string GetIdentificationPath(string baseFolder)
        {
            return Path.Combine(baseFolder, "Identification.cfgcmax");
        }

        private string GetUserPreferencesPath(string baseFolder)
        {
            return Path.Combine(baseFolder, "UserPreferences.cfgcmax");
        }

        private string GetTestConfigPath(string baseFolder)
        {
            return Path.Combine(baseFolder, "TestConfig.cfgcmax");
        }

        private string GetImportedTestConfigsFilePath(string baseFolder)
        {
            return Path.Combine(baseFolder, "ImportedTestConfigs.cmax2cfg");
        }

        /// <summary>
        /// Virtual so a subclass can add its own setup; CreateDirectory also creates any missing
        /// parent folders.
        /// </summary>
        public virtual void Initialize()
        {
            if (!Directory.Exists(DefaultDataFolder))
            {
                Directory.CreateDirectory(DefaultDataFolder);
            }
        }

        public bool UseApplicationSettings
        {
            get;
            set;
        }

        public string DefaultDataFolder { get; private set; }

        public string LogFolder
        {
            get { return _privatesDocumentsDirectoryPath; }
        }

        public string ImportedTestConfigsFilePath { get; private set; }

        public string ProbesSettingsFilePath { get; private set; }

        public string IdentificationSettingsFilePath { get; private set; }

        public string UserPreferencesSettingsFilePath { get; private set; }

        public string TestConfigurationsCacheFilePath { get; private set; }

        /// <summary>
        /// Returns the folder, not a file, so it follows a change of the private folder.
        /// </summary>
        public string ProbeEngineeringFilePath { get { return _privatesDocumentsDirectoryPath; } }

        public string ProbeDeviceInfoFilePath { get { return _privatesDocumentsDirectoryPath; } }

        public string CMax2FileExtension { get { return ".cmax2"; } }

        /// <summary>
        /// The new folder is created first, then each file is moved and its path repointed in turn,
        /// and the private folder field changes last. If a move throws, for example because the
        /// destination file already exists, the remaining files stay in the old folder and the
        /// folder field keeps its old value. The paths already handled point to the new folder.
        /// </summary>
        protected void ChangePrivateDocumentFolder(string privateDocumentsFolder)
        {
            if (!Directory.Exists(privateDocumentsFolder))
            {
                Directory.CreateDirectory(privateDocumentsFolder);
            }

            MoveFile(ProbesSettingsFilePath, GetProbesPath(privateDocumentsFolder), (x, s) => x.ProbesSettingsFilePath = s);
            MoveFile(IdentificationSettingsFilePath, GetIdentificationPath(privateDocumentsFolder), (x, s) => x.IdentificationSettingsFilePath = s);
            MoveFile(UserPreferencesSettingsFilePath, GetUserPreferencesPath(privateDocumentsFolder), (x, s) => x.UserPreferencesSettingsFilePath = s);
            MoveFile(TestConfigurationsCacheFilePath, GetTestConfigPath(privateDocumentsFolder), (x, s) => x.TestConfigurationsCacheFilePath = s);
            MoveFile(ImportedTestConfigsFilePath, GetImportedTestConfigsFilePath(privateDocumentsFolder), (x, s) => x.ImportedTestConfigsFilePath = s);

            _privatesDocumentsDirectoryPath = privateDocumentsFolder;
        }

        /// <summary>
        /// The setter delegate lets one helper update each path property. The property is set to
        /// the destination even when the source file does not exist, so it always points into the
        /// new folder.
        /// </summary>
        private void MoveFile(string source, string destination, System.Action<FilesInfoBase, string> setAction)
        {
            if (File.Exists(source))
            {
                File.Move(source, destination);
            }

            setAction(this, destination);
        }
    }
}
