/*
 * Shared base for archive list screens, parameterized by the file repository they show. Subclasses
 * supply the Files list and what selecting an item does. This class handles deleting several items
 * after a user confirmation. It also handles export: selected items become share models keyed by
 * file path and go to the share command on a background thread, with the completion callback sent
 * back to the UI thread.
 */
using System.Collections;
using System.Collections.Generic;
using FipMobile.Ui.Commands;
using FipMobile.Sharing;
using System.Linq;
using System;
using FipMobile.Ui.Controls.MultiselectView;
using FipMobile.Ui.Utilities;
using Ralsanex.Fip.Api.Files;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Mvvm;
using System.Threading.Tasks;

namespace FipMobile.ViewModels.Archive
{
    abstract class ArchiveViewModel<T> : BaseViewModel, IFileOperationsViewModel, IMultiselectListViewDelegate where T : FileRepository
    {
        private readonly ShareFileCmd _shareCommand;
        protected readonly T FileRepository;
        protected readonly IUserMessageHandler UserMessageViewModel;

        protected ArchiveViewModel(ShareFileCmd shareCommand, T fileMeasuresRepository, IUserMessageHandler userMessageViewModel)
        {
            FileRepository = fileMeasuresRepository;
            _shareCommand = shareCommand;
            UserMessageViewModel = userMessageViewModel;
        }

        public abstract IList Files { get; }

        /// <summary>
        /// Starts with an empty handler so raising it never needs a null check; subclasses may
        /// override it with their own event.
        /// </summary>
        public virtual event EventHandler NotifyToRefreshView = (a, b) => { };

        /// <summary>
        /// Files are deleted only after a positive answer, and the repository's result is returned.
        /// A refusal returns false without touching any file.
        /// </summary>
        public async Task<bool> UserAskedToDeleteItems(int[] indexes)
        {
            var userAnswerToDeletePermission = await AskUserToDeleteFiles(indexes.Length);
            if (userAnswerToDeletePermission)
            {
                return FileRepository.DeleteFile(indexes);
            }
            return false;
        }

        //Alert User to delete files
        private async Task<bool> AskUserToDeleteFiles(int filesCount)
        {
            bool userAnswerToDeletePermision = false;

            // Builds the confirmation text from the count, so 3 files give "3 " followed by the
            // localized Files word. It returns the flag the answer callback records inside the
            // background task.
            var task = await Task.Run(() =>
            {
                bool result = false;

                var message = UserMessageDetail.CreateMessage(UserMessageType.PositiveNegativeForMeasureDeletion);
                message.Message = filesCount.ToString() + " " + Resources.Files;
                UserMessageViewModel.SetMessage(message, (answer) => { result = answer.IsPositive(); });

                return result;
            });

            userAnswerToDeletePermision = task;
            return userAnswerToDeletePermision;
        }

        public abstract void UserSelectedItem(NotifierObject item, int index);

        /// <summary>
        /// Returns true at once. The share runs off the UI thread, and completionHandler is invoked
        /// later on the UI thread through onComplete.
        /// </summary>
        public bool UserAskedToExportItems(List<NotifierObject> itemsToExport, Action completionHandler)
        {
            Action onComplete = () => TaskRunner.Current.RunOnUiThread(completionHandler);

            TaskRunner.Current.RunNotOnUiThread(() =>
            {
                List<ShareFileModel> shareFileModels = GetShareModels(itemsToExport);

                _shareCommand.Files = shareFileModels.ToArray();
                _shareCommand.Execute(false, onComplete);
            });

            return true;
        }

        private List<ShareFileModel> GetShareModels(List<NotifierObject> itemsToExport)
        {
        #pragma warning disable 219
            Dictionary<string, ConnectorType> filesPaths = new Dictionary<string, ConnectorType>();

            List<FileModel> fileModels;

            try
            {
                // Cast is lazy, so an item that is not a FileModel throws during ToList. In that
                // case no paths are collected and the share command receives an empty map.
                fileModels = itemsToExport.Cast<FileModel>().ToList();
            }
            catch (InvalidCastException)
            {
                fileModels = null;
            }

            if (fileModels != null && fileModels.Count > 0)
            {
                // paths[i] belongs to fileModels[i], and each path is resolved from the file name.
                // C-Max archive entries carry their connector while others get None;
                // Dictionary.Add throws if two items resolve to the same path.
                List<string> paths = fileModels.ToList().Cast<FileModel>().Select(item => FileRepository.GetFilePath(item.FileName)).ToList();                
                for (int i = 0; i < fileModels.Count; i++)
                    if (fileModels[i] is CMaxArchiveFileModel fileModel)
                        filesPaths.Add(paths[i], fileModel.Connector);
                    else
                        filesPaths.Add(paths[i],ConnectorType.None);
            }
            return _shareCommand.GetShareFileModelFromFilesPath(filesPaths, true);
#pragma warning restore 219
        }
    }
}
