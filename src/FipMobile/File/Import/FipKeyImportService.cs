/*
 * Imports a signed key file with the .mkey extension. The file is opened through the key
 * repository, and its verification flag sets the status. Only a Success status leads to copying it
 * to a fixed CMaxCatalog.mkey path in the key directory, so every import targets that same path.
 * Opening is not supported and throws. Errors map to localized titles and texts through the
 * GetErrorMessage override. The DisplayUserMessage override shows a pairing popup only for
 * success, open failure or corruption.
 */
using System;
using System.IO;
using Ralsanex.Fip.Api.FipKey.Models;
using Ralsanex.Fip.Api.Files;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Mvvm;

namespace FipMobile.File.Import
{
    internal class FipKeyImportService : BaseImportService
    {
        private readonly ISingleFileImporter _singleFileImporter;
        private readonly FileFipKeyRepository _fipKeyFileRepository;
        private readonly IFilesInfo _filesInfo;
        
        public FipKeyImportService(ISingleFileImporter singleFileImporter,
            FileFipKeyRepository fipKeyRepository,
            IFilesInfo filesInfo,
            IUserMessageHandler userMessageViewModel) : base(new[] {".mkey"}, new string[]{}, userMessageViewModel)
        {
            _singleFileImporter = singleFileImporter;
            _fipKeyFileRepository = fipKeyRepository;
            _filesInfo = filesInfo;
        }

        public override FileImportModel OpenFile(string sourcePath)
        {
            throw new NotImplementedException("This file can't be Open! Use ImportFile instead");
        }

        public override FileImportModel ImportFile(string sourcePath, bool useTestCfgService = false, bool validateExtension = true)
        {
            FileImportModel importedFile = new FileImportModel(sourcePath);
            
            CMaxFipKeyData obtainedData = null;
            // With validateExtension false none of the checks run, so the copy below depends on
            // whatever status the new model starts with.
            if (validateExtension)
            {
                if (!CanImportFile(sourcePath))
                {
                    importedFile.ImportStatus = FileImportModel.FileImportStatus.InvalidFileExtension;
                    return importedFile;
                }

                var fileExtension = Path.GetExtension(sourcePath);
                // Always true once CanImportFile has passed, because .mkey is the only authorized
                // import extension.
                if (fileExtension == ".mkey")
                {
                    obtainedData = ImportSignedFipKey(importedFile);
                }
            }


            // Opening and verification must both have succeeded. A CannotOpen or FileCorrupted
            // status leaves the key directory untouched.
            if (importedFile.ImportStatus == FileImportModel.FileImportStatus.Success)
            {
                var newDestPath = Path.Combine(_filesInfo.FipKeyDirectoryPath, "CMaxCatalog.mkey");
                importedFile.DestinationFilePath = newDestPath;
                _singleFileImporter.ImportSingleFile(importedFile.SourceFilePath, newDestPath, true);
            }
            
            return importedFile;
        }
        
        /// <summary>
        /// NoFilesToImport and NotAccessible get specific texts, and NotAccessible also uses the
        /// status as its title. Every other status, including CannotOpen and FileCorrupted, falls
        /// to the invalid-extension text.
        /// </summary>
        public override string GetErrorMessage(FileImportModel importModel, out string messageTitle)
        {
            var errorMessage = string.Empty;
            if (importModel.ImportStatus == FileImportModel.FileImportStatus.NoFilesToImport)
            {
                messageTitle = FipResources.Get("ImportFipKey_PopupTitle");
                errorMessage = FipResources.Get("TestConfigImportError_NoFileToImport");
            }
            else if (importModel.ImportStatus == FileImportModel.FileImportStatus.NotAccessible)
            {
                messageTitle = importModel.LocalizedImportStatus;
                errorMessage = FipResources.Get("CannotImportTestConfig_NotAccessible");
            }
            else
            {
                messageTitle = FipResources.Get("ImportFipKey_PopupTitle");
                errorMessage = FipResources.Get("CannotImportFipKey_InvalidFileExtension");
            }
            return errorMessage;
        }

        private static string[] GetPlatformSpecificFileType()
        {
            return new string[] { "application/octet-stream" };
        }

        /// <summary>
        /// Statuses outside these three cases, such as InvalidFileExtension, produce no popup at
        /// all.
        /// </summary>
        internal protected override void DisplayUserMessage(FileImportModel importModel)
        {
            switch (importModel.ImportStatus)
            {
                case FileImportModel.FileImportStatus.Success:
                    this.DisplayUserMessage(UserMessageType.FilePairing_SuccessPopup);
                    break;
                case FileImportModel.FileImportStatus.CannotOpen:
                case FileImportModel.FileImportStatus.FileCorrupted:
                    this.DisplayUserMessage(UserMessageType.FilePairing_ErrorPopup);
                    break;
            }
        }

        /// <summary>
        /// Any exception from the repository is logged and treated like a null result, so the model
        /// ends as CannotOpen. Otherwise ValidateFipKey sets the status, giving Success only when
        /// the key is verified.
        /// </summary>
        private CMaxFipKeyData ImportSignedFipKey(FileImportModel importFileModel)
        {
            CMaxFipKeyData data = null;
            try
            {
                data = _fipKeyFileRepository.OpenFromAbsolutePath(importFileModel.SourceFilePath);
            }
            catch (Exception e)
            {
                Log.LogException(this, e);
            }
            if (data == null)
            {
                importFileModel.ImportStatus = FileImportModel.FileImportStatus.CannotOpen;
                return data;
            }

            importFileModel.ImportStatus = ValidateFipKey(data);
            return data;
        }

        private FileImportModel.FileImportStatus ValidateFipKey(CMaxFipKeyData signedFipKey)
        {
            if (!signedFipKey.IsVerified)
            {
                return FileImportModel.FileImportStatus.FileCorrupted;
            }
            return FileImportModel.FileImportStatus.Success;
        }
    }
}
