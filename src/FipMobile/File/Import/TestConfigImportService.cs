/*
 * Imports test configurations from a configuration file, which may hold several, or from the
 * configuration selected inside a measure file. Accepted ones are added to the shared
 * configuration list loaded once at construction, and that list is saved. Each configuration is
 * checked by key against the stored ones, and the outcome goes on a FileImportModel whose status
 * later drives the localized title and message. With extension validation, the extension picks the
 * route; without it, the configuration-file route is tried first and the measure route is the
 * fallback.
 */
using Ralsanex.Fip.Api.TestConfigurations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.TestConfigurations;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Resources.Properties.Fip;
using FipMobile.Files;

namespace FipMobile.File.Import
{
    internal class TestConfigImportService : BaseImportService
    {
        public TestConfigImportService(
            ISingleFileImporter singleFileImporter,
            CMaxMeasuresRepository cmaxMeasuresRepository,
            TestConfigurationsFactory testConfigurationsFactory,
            IUserMessageHandler userMessageViewModel,
            IAnalyticsTracker analyticsTracker)
                : base(new [] { ".cmax2cfg", ".cmax2" }, new string[] { }, userMessageViewModel)
        {
            _singleFileImporter = singleFileImporter;
            _cmaxMeasuresRepository = cmaxMeasuresRepository;
            _testConfigurations = testConfigurationsFactory.GetAllTestConfigurations();
            this.analyticsTracker = analyticsTracker;
        }

        public override FileImportModel OpenFile(string sourcePath)
        {
            throw new NotImplementedException("This file can't be open! Use ImportFile instead");
        }

        public override FileImportModel ImportFile(string sourcePath, bool useTestCfgService = false, bool validateExtension = true)
        {
            var fileModel = new FileImportModel(sourcePath);

            if (validateExtension)
            {
                if (!CanImportFile(sourcePath))
                {
                    fileModel.ImportStatus = FileImportModel.FileImportStatus.InvalidFileExtension;
                    return fileModel;
                }

                // An extension that passes the check but matches neither case leaves the status
                // untouched.
                switch (Path.GetExtension(sourcePath))
                {
                    case ".cmax2":
                        ImportTestConfigFromMeasure(fileModel);
                        break;
                    case ".cmax2cfg":
                        ImportTestConfigFileFromCMax2cfg(fileModel);
                        break;
                }
            }
            else
            {
                // A false return covers an unreadable file, a null result, a file without
                // configurations and any exception, and all of these fall back to reading the file
                // as a measure.
                if (!ImportTestConfigFileFromCMax2cfg(fileModel))
                {
                    ImportTestConfigFromMeasure(fileModel);
                }
            }

            return fileModel;
        }

        public override string GetErrorMessage(FileImportModel importModel, out string messageTitle)
        {
            var message = string.Empty;

            if (importModel.ImportStatus == FileImportModel.FileImportStatus.NoFilesToImport)
            {
                messageTitle = importModel.SourceFileName;
                message = FipResources.Get(nameof(FipResources.TestConfigImportError_NoFileToImport));
            }
            else if (importModel.ImportStatus == FileImportModel.FileImportStatus.FileAlreadyExist || importModel.ImportStatus == FileImportModel.FileImportStatus.ErrorOnSomeFiles)
            {
                messageTitle = string.Empty;
                message = FipResources.Get(nameof(FipResources.TestConfigImportError_AlreadyExist));

                // Builds the title from the destination names of the invalid entries, joined by
                // commas with none after the last; two entries named A and B give A,B.
                if (importModel.InvalidImportModels != null)
                {
                    for (var i = 0; i < importModel.InvalidImportModels.Count; i++)
                    {
                        var invalidModel = importModel.InvalidImportModels[i];

                        var separator = invalidModel.DestinationFileName;

                        if (i + 1 < importModel.InvalidImportModels.Count)
                            separator += ",";

                        messageTitle += separator;
                    }
                }
                else
                {
                    messageTitle = importModel.DestinationFileName;
                }
            }
            else if (importModel.ImportStatus == FileImportModel.FileImportStatus.NotAccessible)
            {
                // Here the title is the localized status itself rather than a file name.
                messageTitle = importModel.LocalizedImportStatus;
                message = FipResources.Get(nameof(FipResources.CannotImportTestConfig_NotAccessible));
            }
            else if (importModel.ImportStatus == FileImportModel.FileImportStatus.MFTestConfigNotSupported)
            {
                messageTitle = importModel.SourceFileName;
                message = FipResources.Get(nameof(FipResources.CannotImportTestConfig_MFNotSupported));
            }
            else
            {
                // Every other status, Success and CannotOpen included, falls back to the
                // invalid-extension text.
                messageTitle = importModel.SourceFileName;
                message = FipResources.Get(nameof(FipResources.CannotImportTestConfig_InvalidFileExtension));
            }

            return message;
        }

        /// <summary>
        /// On failure it shows the error built by GetErrorMessage; on success it shows the success
        /// notice with the source file name.
        /// </summary>
        public void OnTestConfigurationImportedCompletionUI(FileImportModel importModel, bool success)
        {
            var messageTitle = string.Empty;
            var message = string.Empty;

            if (!success)
            {
                message = GetErrorMessage(importModel, out messageTitle);
                DisplayErrorMessage(messageTitle, message);
                return;
            }

            DisplayFileImportSucces(importModel.SourceFileName);
        }

        private static string[] GetPlatformSpecificFileType()
        {
            return new[] { "application/octet-stream" };
        }

        private bool ImportTestConfigFileFromCMax2cfg(FileImportModel importFileModel)
        {
            // Preset so that each early return that sets no status of its own, such as a null
            // result or an unexpected exception, reports CannotOpen.
            importFileModel.ImportStatus = FileImportModel.FileImportStatus.CannotOpen;

            ITestConfig[] testConfigs;
            var newTestConfigs = new List<ITestConfig>();

            try
            {
                testConfigs = CmaxApi.Current.Analyzer.LoadTestConfigs(importFileModel.SourceFilePath);

                if (testConfigs == null)
                    return false;

                importFileModel.InvalidImportModels = new List<FileImportModel>();

                foreach (var testConfig in testConfigs)
                {
                    // The status is overwritten for each configuration in turn; when any entry
                    // failed, the summary after the loop decides the final value.
                    importFileModel.ImportStatus = ValidateTestConfig(testConfig);

                    if (importFileModel.ImportStatus == FileImportModel.FileImportStatus.Success)
                    {
                        // Also rejects a key repeated within the same file, which
                        // ValidateTestConfig cannot see because nothing is stored until the loop
                        // ends.
                        if (newTestConfigs.All(x => x.Key != testConfig.Key))
                        {
                            var analysisSetup = testConfig.GetAnalysisSetup();
                            // Marks the configuration as custom and user-imported before it joins
                            // the list of new configurations.
                            analysisSetup.IsCustom = true;
                            testConfig.UserImported = true;
                            newTestConfigs.Add(testConfig);
                            continue;
                        }
                        else
                        {
                            importFileModel.ImportStatus = FileImportModel.FileImportStatus.FileAlreadyExist;
                        }
                    }

                    importFileModel.InvalidImportModels.Add(importFileModel);
                }

                // All accepted configurations are added and saved in one step after the loop, even
                // when none were accepted.
                _testConfigurations.AddRange(newTestConfigs);
                _testConfigurations.Save();

                if (importFileModel.InvalidImportModels.Count > 0)
                {
                    // Example: one configuration whose key already exists gives no new entries and
                    // one invalid, so the status stays FileAlreadyExist. Three configurations with
                    // one duplicate give two new entries and one invalid, so the status becomes
                    // ErrorOnSomeFiles.
                    if (!newTestConfigs.Any() && importFileModel.InvalidImportModels.Count == 1)
                    {
                        importFileModel.ImportStatus = importFileModel.InvalidImportModels[0].ImportStatus;
                    }
                    else
                    {
                        importFileModel.ImportStatus = FileImportModel.FileImportStatus.ErrorOnSomeFiles;
                    }
                }
                else
                {
                    // With no rejections, the destination name mirrors the source name for the
                    // success message.
                    importFileModel.DestinationFileName = importFileModel.SourceFileName;
                }
            }
            catch (UserMessageTypeException e)
            {
                // Only a file without configurations gets its own status; any other user-message
                // type keeps CannotOpen.
                if (e.MessageType == UserMessageType.FileDoesNotContainsTestConfig)
                {
                    importFileModel.ImportStatus = FileImportModel.FileImportStatus.NoFilesToImport;
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
                return false;
            }

            // Tracking and the single-file completion callback run only on this successful path,
            // which is also reached when every configuration was a duplicate.
            analyticsTracker.TrackEvent("OnImportTestConfiguration");

            _singleFileImporter.FinishedImportingSingleFileAction(importFileModel.SourceFilePath, string.Empty);
            return true;
        }

        private void ImportTestConfigFromMeasure(FileImportModel importFileModel)
        {
            ICmaxMeasure cMaxMeasure = null;

            try
            {
                // Any failure to open is logged and then handled like a null result below.
                cMaxMeasure = _cmaxMeasuresRepository.OpenFromAbsolutePath(importFileModel.SourceFilePath);
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
            }

            if (cMaxMeasure == null)
            {
                importFileModel.ImportStatus = FileImportModel.FileImportStatus.CannotOpen;
                return;
            }

            // Only the measure's selected configuration is considered.
            var testConfig = cMaxMeasure.TestConfigurations.SelectedTestConfig;
            importFileModel.ImportStatus = ValidateTestConfig(testConfig);

            if (importFileModel.ImportStatus == FileImportModel.FileImportStatus.Success)
            {
                importFileModel.DestinationFileName = testConfig.Name;

                // IsCustom is set on the measure's setup before a fresh configuration is built
                // from it, so the stored copy comes from that flagged setup.
                var analysisSetup = testConfig.GetAnalysisSetup();
                analysisSetup.IsCustom = true;
                var newTestConfig = CmaxApi.Current.Analyzer.CreaTestConfigFromAnalysisSetup(analysisSetup);
                newTestConfig.UserImported = true;
                _testConfigurations.Add(newTestConfig);
                _testConfigurations.Save();
            }
        }

        private FileImportModel.FileImportStatus ValidateTestConfig(ITestConfig testConfig)
        {
            // A key match against the stored list is the only check; names are not compared.
            if (_testConfigurations.TestConfigs.Any(x => x.Key == testConfig.Key))
            {
                return FileImportModel.FileImportStatus.FileAlreadyExist;
            }

            return FileImportModel.FileImportStatus.Success;
        }

        private readonly ISingleFileImporter _singleFileImporter;

        private readonly CMaxMeasuresRepository _cmaxMeasuresRepository;
        /// <summary>
        /// Loaded once from the factory and shared by both import routes; Add, AddRange and Save
        /// change and persist it.
        /// </summary>
        private readonly TestConfigurationsBase _testConfigurations;
        private readonly IAnalyticsTracker analyticsTracker;
    }
}
