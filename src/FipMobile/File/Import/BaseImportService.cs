/*
 * Shared base for services that bring a user-picked file into the app. Subclasses supply the
 * extension lists for import and for open, and implement ImportFile and OpenFile, each returning a
 * FileImportModel whose ImportStatus records the outcome. Callers check CanImportFile or
 * CanOpenFile, run the import, then pass the resulting model to DisplayUserMessage. That method
 * sends success to a success popup and any other status through the overridable GetErrorMessage to
 * an error popup. All popups go through the one message handler given at construction, with an
 * empty callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipMobile.File.Import
{
    internal abstract class BaseImportService
    {
        /// <summary>
        /// Compared against Path.GetExtension, so entries need their leading dot. The LINQ Contains
        /// match is case-sensitive, so ".CMAX" would not match ".cmax".
        /// </summary>
        protected string[] AuthorizedImportExtensions { get; set; }
        protected string[] AuthorizedOpenExtensions { get; set; }

        private readonly IUserMessageHandler _userMessageViewModel;
        
        protected BaseImportService(string[] authorizedImportExtensions,
            string[] authorizedOpenExtensions,
            IUserMessageHandler userMessageViewModel)
        {
            this.AuthorizedImportExtensions = authorizedImportExtensions;
            this.AuthorizedOpenExtensions = authorizedOpenExtensions;
            _userMessageViewModel = userMessageViewModel;
        }
        public bool CanImportFile(string sourcePath)
        {
            return AuthorizedImportExtensions.Contains(System.IO.Path.GetExtension(sourcePath));
        }
        public bool CanOpenFile(string sourcePath)
        {
            return AuthorizedOpenExtensions.Contains(System.IO.Path.GetExtension(sourcePath));
        }

        /// <summary>
        /// Imports each path in order with extension validation on and the test-config flag off,
        /// giving one result per input. A null or empty list gives an empty list rather than an
        /// error.
        /// </summary>
        public virtual List<FileImportModel> ImportFiles(List<string> filesToImport)
        {
            List<FileImportModel> mFileImportModels = new List<FileImportModel>();
            if (filesToImport == null || filesToImport.Count <= 0) return mFileImportModels;
            foreach (string file in filesToImport)
            {
                mFileImportModels.Add(ImportFile(file, false));
            }
            return mFileImportModels;
        }

        public abstract FileImportModel ImportFile(string sourcePath, bool useTestCfgService, bool validateExtension = true);
        public abstract FileImportModel OpenFile(string sourcePath);

        /// <summary>
        /// Returns the path unchanged if no file is there. Otherwise it appends -1, -2 and so on to
        /// the original base name until a free path is found. For example, when data/a.cmax2 and
        /// data/a-1.cmax2 exist, it returns data/a-2.cmax2.
        /// </summary>
        protected string GetNextFilename(string fileAbsolutePath)
        {
            string directory = Path.GetDirectoryName(fileAbsolutePath);
            string filename = Path.GetFileNameWithoutExtension(fileAbsolutePath);
            string extension = Path.GetExtension(fileAbsolutePath);
            int num = 1;
            while (System.IO.File.Exists(fileAbsolutePath))
            {
                fileAbsolutePath = Path.Combine(directory, filename + "-" + num + extension);
                num++;
            }
            return fileAbsolutePath;
        }

        /// <summary>
        /// Default error text is a fixed localized title with the model's own localized status as
        /// the body. Subclasses override this to map statuses to other resources.
        /// </summary>
        public virtual string GetErrorMessage(FileImportModel fileImport, out string title)
        {
            title = FipResources.Get("CannotImportMeasure");
            return fileImport.LocalizedImportStatus;
        }

        protected void DisplayErrorMessage(string title, string message)
        {
            UserMessageDetail messageDetail = UserMessageDetail.CreateMessage(UserMessageType.Response_ErrorPopup);
            messageDetail.Title = title;
            messageDetail.Message = message;
            _userMessageViewModel.SetMessage(messageDetail, x => { });
        }

        protected void DisplayFileImportSucces(string filename)
        {
            UserMessageDetail messageDetail = UserMessageDetail.CreateMessage(UserMessageType.Response_SuccessPopup);
            messageDetail.Message = filename;
            _userMessageViewModel.SetMessage(messageDetail, x => { });
        }
        
        protected internal virtual void DisplayUserMessage(UserMessageType userMessageType)
        {
            UserMessageDetail messageDetail = UserMessageDetail.CreateMessage(userMessageType);
            _userMessageViewModel.SetMessage(messageDetail, x => { });
        }

        /// <summary>
        /// Any status other than Success counts as a failure here, so GetErrorMessage decides the
        /// wording.
        /// </summary>
        protected internal virtual void DisplayUserMessage(FileImportModel importModel)
        {
            if (importModel.ImportStatus == FileImportModel.FileImportStatus.Success)
            {
                DisplayFileImportSucces(importModel.DestinationFileName);
            }
            else
            {
                string title;
                string message = GetErrorMessage(importModel, out title);
                DisplayErrorMessage(title, message);
            }
        }

        protected void DisplayFileImportError(string filename)
        {
            UserMessageDetail messageDetail = UserMessageDetail.CreateMessage(UserMessageType.Response_ErrorPopup);
            messageDetail.Message = filename;
            _userMessageViewModel.SetMessage(messageDetail, x => { });
        }
    }
}
