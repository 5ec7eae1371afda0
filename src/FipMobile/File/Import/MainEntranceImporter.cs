/*
 * Front importer that picks a specialized import service by file extension, forwards the open or
 * import to it, then shows that service's user message. Measure files go to the CMax2 service, or
 * to the test configuration service when the caller asks for it. Configuration files go to the
 * test configuration service and key files to the key service. When no service matches, it builds
 * the failure result itself and shows the error through its own base class.
 */
using Android.Content;
using System;
using System.IO;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.TestConfigurations;
using Ralsanex.Mvvm;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipMobile.File.Import
{
    internal class MainEntranceImporter : BaseImportService
    {
        public MainEntranceImporter(
            TestConfigImportService testConfigImportService,
            CMax2ImportService cmax2ImportService,
            FipKeyImportService fipKeyImportService,
            IUserMessageHandler userMessageViewModel)
                : base(new[] { ".mkey", ".cmax2cfg" }, new[] { ".cmax", ".cmax2" }, userMessageViewModel)
        {
            _testConfigImportService = testConfigImportService;
            _cmax2ImportService = cmax2ImportService;
            _fipKeyImportService = fipKeyImportService;
        }

        public override FileImportModel OpenFile(string sourcePath)
        {
            var importer = ImportServiceForFile(sourcePath, false);
            FileImportModel fileModel = null;

            if (importer != null)
            {
                fileModel = importer.OpenFile(sourcePath);
            }

            // We will display error message only if file was not opened
            if (fileModel != null && fileModel.ImportStatus != FileImportModel.FileImportStatus.Success)
            {
                importer.DisplayUserMessage(fileModel);
            }

            // The result is null when the extension matched no service, and no message is shown in
            // that case.
            return fileModel;
        }

        public override FileImportModel ImportFile(string sourcePath, bool useTestCfgService, bool validateExtension = true)
        {
            var importService = ImportServiceForFile(sourcePath, useTestCfgService);

            FileImportModel fileModel;

            if (importService != null)
            {
                fileModel = importService.ImportFile(sourcePath, useTestCfgService);
            }
            else
            {
                // Without a service, an existing file means its extension is unsupported, and a
                // missing file is reported as not accessible.
                if (System.IO.File.Exists(sourcePath))
                {
                    fileModel = new FileImportModel(sourcePath) {ImportStatus = FileImportModel.FileImportStatus.InvalidFileExtension};
                }
                else
                {
                    fileModel = new FileImportModel(sourcePath) {ImportStatus = FileImportModel.FileImportStatus.NotAccessible};
                }
            }

            if (importService != null)
            {
                importService.DisplayUserMessage(fileModel);
            }
            else
            {
                // This path uses the inherited GetErrorMessage and DisplayErrorMessage, since no
                // specialized service is involved.
                string messageTitle;
                var message = GetErrorMessage(fileModel, out messageTitle);
                DisplayErrorMessage(messageTitle, message);
            }

            return fileModel;
        }

        private BaseImportService ImportServiceForFile(string sourcePath, bool useTestCfgService)
        {
            // The match is exact and case-sensitive: report.CMAX2 yields .CMAX2, which hits no
            // case and returns null.
            switch (Path.GetExtension(sourcePath))
            {
                case ".cmax":
                case ".cmax2":

                    if (useTestCfgService)
                    {
                        return _testConfigImportService;

                    }
                    else
                    {
                        return _cmax2ImportService;
                    }                    

                case ".cmax2cfg":
                    return _testConfigImportService;

                case ".mkey":
                    return _fipKeyImportService;

                default:
                    return null;
            }
        }

        private string GetTmpFilePathFromNSUrl(string nsUrPath)
        {
            try
            {
                var fi = new FileInfo(nsUrPath);


                // Copies into the temp folder under the same file name. Any earlier copy is
                // deleted first, because File.Copy without overwrite fails on an existing target.
                var tmpPath = System.IO.Path.Combine(Path.GetTempPath(), fi.Name);

                if (System.IO.File.Exists(tmpPath))
                {
                    System.IO.File.Delete(tmpPath);
                }

                System.IO.File.Copy(nsUrPath, tmpPath);

                return tmpPath;
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
            }

            // Failures are logged and reported as an empty string rather than thrown.
            return string.Empty;
        }

        private readonly TestConfigImportService _testConfigImportService;
        private readonly CMax2ImportService _cmax2ImportService;
        private readonly FipKeyImportService _fipKeyImportService;
    }
}
