/*
 * Shares measure files through ShareComponent, optionally converting each one into a format the
 * user picks. Setting Files raises CanExecuteChanged, and CanExecute only checks that the first
 * entry names an existing file. The ICommand Execute runs off the UI thread with the format
 * prompt; Execute(bool, Action) sets the Sharing secondary state around either that prompted
 * conversion or a plain share of Files as they are. Conversions write PNG or XML copies into the
 * temporary directory or pass cmax files through, and the Share call itself is posted to the UI
 * thread. GetShareFileModelFromFilesPath runs the same conversion and returns the models without
 * sharing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using FipApp.States;
using FipMobile.Files;
using FipMobile.Sharing;
using FipMobile.Utilities;
using Ralsanex.Fip;
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Serialization;
using Ralsanex.Kernos.Optical;
using Ralsanex.Mvvm;

namespace FipMobile.Ui.Utilities
{
    /// <summary>
    /// Class responsible to share specifics files independently from the fact that these files are always best measure reports.
    /// </summary>
    class ShareFileCmd : System.Windows.Input.ICommand
    {
        private readonly ShareComponent _shareComponent;
        private readonly ApplicationStatesSubject _applicationStates;
        private readonly IUserMessageHandler _userMessageViewModel;
        private readonly CMaxMeasuresRepository _measuresRepository;
        private readonly IFilesInfo _filesInfo;
        private readonly IMeasureInfo _measureInfo;
        /// <summary>
        /// Files to share, null until assigned; conversion and plain sharing both enumerate it, so
        /// it must be set before Execute.
        /// </summary>
        private ShareFileModel[] _files;

        /// <summary>
        /// Raised only from the Files setter.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public ShareFileCmd(ShareComponent shareComponent, 
            ApplicationStatesSubject applicationStates, IUserMessageHandler userMessageViewModel, 
            CMaxMeasuresRepository measuresRepository, 
            IFilesInfo filesInfo, IMeasureInfo measureInfo)
        {
            _shareComponent = shareComponent;
            _applicationStates = applicationStates;
            _userMessageViewModel = userMessageViewModel;
            _measuresRepository = measuresRepository;
            _filesInfo = filesInfo;
            _measureInfo = measureInfo;
        }

        public ShareFileModel[] Files
        {
            get
            {
                return _files;
            }
            set
            {
                _files = value;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter)
        {
            // Example: with two entries whose first path is missing on disk, the command is
            // disabled even if the second exists.
            if (_files == null || _files.Length == 0)
            {
                return false;
            }

            string filePath = _files[0].FilePath;

            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            return System.IO.File.Exists(filePath);
        }

        public void Execute(object parameter)
        {
            // The parameter is ignored, no completion handler is passed and the boolean result is
            // discarded.
            TaskRunner.Current.RunNotOnUiThread(() => Execute(true, null));
        }

        public bool Execute(bool askFileFormat, Action completionHandler)
        {
           // The Sharing state is set before the branch runs and reset to None after it returns.
           _applicationStates.SetApplicationSecondaryState(ApplicationSecondaryState.Sharing);

           bool executeResult;

            // True asks the user for a format and converts each file; false shares the files
            // unchanged with no prompt.
            if (askFileFormat)
            {
               executeResult = ExecuteSingleFileSharing(completionHandler);
            }
            else
            {
                executeResult = ExecuteMultipleFilesSharing(completionHandler);
            }

           _applicationStates.SetApplicationSecondaryState(ApplicationSecondaryState.None);

           return executeResult;
        }

        private bool ExecuteSingleFileSharing(Action completionHandler)
        {
            var filesToShareByFileFormat = new Dictionary<string, ConnectorType>();

            foreach (var file in _files)
            {
                // Dictionary.Add throws on a repeated FilePath, so entries in Files need distinct
                // paths.
                filesToShareByFileFormat.Add(file.FilePath, ShareFileModelFactory.GetConnectorType(file));
            }

            // The second argument is true when more than one file is being shared.
            var desiredFileFormat = _shareComponent.GetDesiredFileFormat(filesToShareByFileFormat.Values.ToArray(),
                filesToShareByFileFormat.Count > 1); 

            // An empty format string ends here with false and nothing shared.
            if (desiredFileFormat == string.Empty)
            {
                return false;
            }

            var files = GetShareModelFromDesiredFileFormat(desiredFileFormat, filesToShareByFileFormat);

            // An empty list comes back when Files is empty or the progress dialog was cancelled.
            if (files.Count == 0)
            {
                return false;
            }

            ShareFileModel share = files[0];

            // A null first model, for example a PNG conversion without a preview image, stops the
            // whole share even when later files converted.
            if (share == null)
            {
                return false;
            }

            var extension = Path.GetExtension(share.FilePath);

            TaskRunner.Current.RunOnUiThread(() =>
                {
                    // With several models the failed (null) ones are dropped before sharing; a
                    // single model is shared on its own.
                    if (files.Count > 1)
                    {
                        _shareComponent.Share(files.Where(f => f != null).ToList(), completionHandler);
                    }
                    else
                    {
                        _shareComponent.Share(share, completionHandler);
                    }
                }
            );

            // True only says the share was handed to RunOnUiThread.
            return true;
        }

        private bool ExecuteMultipleFilesSharing(Action completionHandler)
        {
            // Files go out unchanged, with no format prompt and no conversion; an empty array
            // returns false.
            if (_files.Length == 0)
            {
                return false;
            }

            TaskRunner.Current.RunOnUiThread(() =>
                {
                    _shareComponent.Share(_files.ToList(), completionHandler);
                }
            );

            return true;
        }

        /// <summary>
        /// Return a share model parsed base on the desired file format.
        /// </summary>
        /// <param name="desiredFileFormat">The desired file format, generally corresponds to an extension.</param>
        /// <param name="files">The files to filter.</param>
        /// <returns>The share model filtered.</returns>
        private List<ShareFileModel> GetShareModelFromDesiredFileFormat(string desiredFileFormat, 
            IDictionary<string, ConnectorType> files)
        {
            // Converts every entry to the desired format in the order the dictionary enumerates,
            // keeping a null where a file failed to convert; the result is empty after a cancel.
            int numberOfFileToShareFilter = files.Count;

            // Example: 21 cmax files, or a single file asked as image/png, both get the progress
            // dialog; 5 xml files do not.
            bool shouldDisplayProgressDialog = desiredFileFormat == "image/png" || desiredFileFormat == "full_mf_image/png" || numberOfFileToShareFilter > 20;
            int currentNumberOfFileToShareFilter = 0;
            List<string> fileToDeleteIfNotSharable = new List<string>();
            List<ShareFileModel> shareFileModels = new List<ShareFileModel>();
            UserMessageDetail userMessageDetail = null;
            bool cancelled = false;

            if (shouldDisplayProgressDialog)
            {
                userMessageDetail = UserMessageDetail.CreateMessage(UserMessageType.MultipleFilesSharingProgressionMessage);
                // The callback only records a Cancel answer; the loop checks it after each file,
                // so the conversion in progress always finishes first.
                _userMessageViewModel.SetMessage(userMessageDetail, answer =>
                {
                    cancelled = answer == MessageType.Cancel;
                });
            }

            foreach (var filePathToFilter in files) // Foreach file to filter.
            {
                // In a multi-file PNG share, MF connectors switch to full_mf_image/png, which
                // renders the stored preview instead of the selected fiber; e.g. two MF files
                // asked as image/png both use full_mf_image/png, while a single MF file keeps
                // image/png.
                string desiredFileFormatToFilter = filePathToFilter.Value.IsMf() && numberOfFileToShareFilter > 1 && desiredFileFormat == "image/png"
                    ? "full_mf_image/png"
                    : desiredFileFormat;

                shareFileModels.Add(GetShareModelFromDesiredFileFormat(desiredFileFormatToFilter, filePathToFilter));
                // Only a model whose path differs from its source key counts as a generated copy;
                // a model reusing the source path is never deleted here.
                if (shareFileModels.Last() != null && shareFileModels.Last().FilePath != filePathToFilter.Key)// if there is a file, save the path so that it can eventually be deleted
                {
                    fileToDeleteIfNotSharable.Add(shareFileModels.Last().FilePath);
                }
                currentNumberOfFileToShareFilter++;

                if (userMessageDetail != null) // update dialog message with percentage progression.
                {
                    // Integer percentage, truncated: 3 of 8 files gives 37.5 and shows 37.
                    userMessageDetail.Progress = (int)(((float)currentNumberOfFileToShareFilter / (float)numberOfFileToShareFilter) * 100);

                    // Cancellation is only seen when the dialog is shown; without it the loop
                    // always runs to the end.
                    if (cancelled)
                    {
                        break;
                    }
                }
            }

            if (userMessageDetail != null)
            {
                if (cancelled) // delete files effectively and stop progress bar.
                {
                    // Only generated copies are deleted, never source files, and the empty list
                    // returned means callers share nothing.
                    foreach (string fileToDelete in fileToDeleteIfNotSharable)
                    {
                        System.IO.File.Delete(fileToDelete);
                    }

                    return new List<ShareFileModel>();
                }
                else // hide progress bar.
                {
                    _userMessageViewModel.CompleteMessage(userMessageDetail);
                }
            }

            // Entries may be null where a conversion failed; GetShareFileModelFromFilesPath passes
            // them on unfiltered.
            return shareFileModels;
        }

        /// <summary>
        /// Generate a share model.
        /// </summary>
        /// <param name="desiredFileFormat">The desired file format, generally corresponds to an extension.</param>
        /// <param name="filePathToArchiveToShare">The file to format.</param>
        /// <returns>The shared model.</returns>
        private ShareFileModel GetShareModelFromDesiredFileFormat(string desiredFileFormat, 
            KeyValuePair<string, ConnectorType> filePathToArchiveToShare)
        {
            // Picks a converter by format string; PNG and XML write new files into the temporary
            // directory, while cmax and any other format, the empty string included, hand the
            // source entry to ShareFileModelFactory.
            ShareFileModel shareModel;
            string tmpDirectoryPath = _filesInfo.TmpDirectoryPath;

            // The temporary directory is created on demand before any converter writes to it.
            if (!System.IO.Directory.Exists(tmpDirectoryPath))
            {
                System.IO.Directory.CreateDirectory(tmpDirectoryPath);
            }

            switch (desiredFileFormat)
            {
                case "image/png":
                case "full_mf_image/png":
                    shareModel = GetPngFileModel(filePathToArchiveToShare, tmpDirectoryPath, desiredFileFormat);
                    break;
                case "application/cmax2":
                case "application/cmax":
                    shareModel = GetCmaxFileModel(filePathToArchiveToShare);
                    break;
                case "text/xml":
                    shareModel = GetXmlFileModel(filePathToArchiveToShare, tmpDirectoryPath);
                    break;
                default:
                    shareModel = DefaultFileModel(filePathToArchiveToShare);
                    break;
            }

            return shareModel;
        }

        private ShareFileModel GetPngFileModel(KeyValuePair<string, ConnectorType> filePathToArchiveToShare,
            string tmpDirectoryPath, string desiredFileFormat)
        {
            ICmaxMeasure measure;
            byte[] pngImageBytes;

            // Only an MF connector asked as plain image/png takes this branch, which the loop
            // above allows only when one file is shared.
            if (filePathToArchiveToShare.Value.IsMf() && desiredFileFormat == "image/png")
            {
                measure = _measuresRepository.Open(filePathToArchiveToShare.Key, false); 

                var mpoMeasure = measure as ICmaxMpoMeasure;

                if (mpoMeasure == null)
                {
                    // A measure that is not an MPO measure yields null, and so no file.
                    return null;
                }

                // The fiber comes from the shared _measureInfo connector selection, not from the
                // measure just opened.
                var getSelectedMpoFiberModel = _measureInfo.Connector.GetSelectedFiber();

                var mpoFiberDrawingImage = GetMpoFiberDrawingImage(getSelectedMpoFiberModel);

                pngImageBytes = mpoFiberDrawingImage?.GetBytes();

                // GetBytes is skipped on a null image through ?., and this check then returns
                // before anything is written.
                if (mpoFiberDrawingImage == null)
                {
                    return null;
                }
            }
            else
            {
                measure = _measuresRepository.Open(filePathToArchiveToShare.Key, true);

                if (measure == null)
                {
                    return null;
                }

                // Other connectors, and MF files in full_mf_image/png mode, use the measure's
                // preview bytes; null bytes give a null model.
                var pngImage = measure.GetPreviewDrawableBytes();

                if (pngImage == null)
                {
                    return null;
                }

                pngImageBytes = pngImage;
            }

            // The PNG takes the source file name with ".cmax2" replaced, e.g. "run1.cmax2" becomes
            // "run1.png" in the temporary directory; a file of that name is overwritten.
            string path = Path.Combine(tmpDirectoryPath, Path.GetFileName(filePathToArchiveToShare.Key.Replace(".cmax2", ".png")));
            System.IO.File.WriteAllBytes(path, pngImageBytes);

            // Email content is built from the measure opened above, in both branches.
            var emailContent = EmailFormatter.CreateHtmlContent(measure);

            return ShareFileModelFactory.Create(new KeyValuePair<string, ConnectorType>(path,
                    filePathToArchiveToShare.Value), false, emailContent);
        }

        /// <summary>
        /// Prefers the fiber's result image and falls back to its capture image; a null fiber gives
        /// null.
        /// </summary>
        private DrawingImage GetMpoFiberDrawingImage(MpoFiber mpoFiber)
        {
            if (mpoFiber == null)
            {
                return null;
            }

            var mpoImageResultImage = mpoFiber.ImageResult.ToDrawingImage();

            if (mpoImageResultImage == null)
            {
                return mpoFiber.ImageCapture.ToDrawingImage();
            }

            return mpoImageResultImage;
        }

        private ShareFileModel GetCmaxFileModel(KeyValuePair<string, ConnectorType> filePathToArchiveToShare)
        {
            // The cmax file itself is shared; when it cannot be opened the model still goes out,
            // only without email content.
            var measure = _measuresRepository.Open(filePathToArchiveToShare.Key, true);

            if (measure == null)
            {
                return ShareFileModelFactory.Create(filePathToArchiveToShare, false);
            }

            return ShareFileModelFactory.Create(filePathToArchiveToShare, false, EmailFormatter.CreateHtmlContent(measure));
        }

        private ShareFileModel GetXmlFileModel(KeyValuePair<string, ConnectorType> filePathToArchiveToShare,
            string tmpDirectoryPath)
        {
            var measure = _measuresRepository.Open(filePathToArchiveToShare.Key, false);

            if (measure == null)
            {
                return ShareFileModelFactory.Create(filePathToArchiveToShare, false);
            }

            // The measure's save data is converted to a data-contract measurement and serialised
            // to bytes, then written to the temporary directory, e.g. "run1.cmax2" becomes
            // "run1.xml".
            var saveData = Ralsanex.Fip.Api.Measures.MeasureExtensions.GetSaveData(measure);
            var optical = saveData.ToDataContractMeasurement(true, false);
            var data = optical.OpticalMeasurementAsBytes();
            string path = Path.Combine(tmpDirectoryPath, Path.GetFileName(filePathToArchiveToShare.Key.Replace(".cmax2", ".xml")));
            System.IO.File.WriteAllBytes(path, data);

            // The MIME embedding flag is set only on Android.
            var shouldEmbedMime = RunningDevice.Current.PlatformType == PlatformType.Android;

            return ShareFileModelFactory.Create(new KeyValuePair<string, ConnectorType>(path,
                    filePathToArchiveToShare.Value), shouldEmbedMime, EmailFormatter.CreateHtmlContent(measure));
        }

        private ShareFileModel DefaultFileModel(KeyValuePair<string, ConnectorType> filePathToArchiveToShare)
        {
            // The source entry is shared unchanged with empty email content.
            return ShareFileModelFactory.Create(filePathToArchiveToShare, false, string.Empty);
        }

        /// <summary>
        /// Return a list of shared files based on the archive file path and a desired file format.
        /// </summary>
        /// <param name="archiveFilesPath">The files to share as archive.</param>
        /// <param name="multipleFileSharing">Specify if we want multiple file sharing, to prevent displaying the share dialog.</param>
        /// <returns>The list of file paths.</returns>
        public List<ShareFileModel> GetShareFileModelFromFilesPath(
            IDictionary<string, ConnectorType> archiveFilesPath, bool multipleFileSharing)
        {
            // Returns models without sharing them; a null or empty map yields an empty list.
            if (archiveFilesPath == null || archiveFilesPath.Count <= 0) // The object 'filesPath' cannot be "null" or empty, value is mandatory.
            {
                return new List<ShareFileModel>();
            }

            string desiredFileFormat = string.Empty;
            List<string> filesPath = archiveFilesPath.Keys.ToList();

            // The format prompt is shown only when every path has one extension and it is not PDF;
            // otherwise the empty format sends each file through the default branch unchanged,
            // e.g. "a.pdf" with "b.cmax2" are shared as they are.
            if (HasAllSameExtension(filesPath) && !IsFileExtensionPDF(filesPath[0])) // If there are some files to share of a specific type, verify the desired file format, if not continue the shared process.
            {
                desiredFileFormat = _shareComponent.GetDesiredFileFormat(archiveFilesPath.Values.ToArray(),
                    multipleFileSharing);

                // A null or empty answer from the prompt ends with an empty list.
                if (string.IsNullOrEmpty(desiredFileFormat))
                {
                    return new List<ShareFileModel>();
                }
            }

            return GetShareModelFromDesiredFileFormat(desiredFileFormat, archiveFilesPath);
        }

        /// <summary>
        /// Validate all files format are the same to prevent sharing a bitmap and a pdf at the same time.
        /// </summary>
        /// <param name="filesPath">The files to analyze.</param>
        /// <returns>True if all files have the same extension, else return False.</returns>
        private static bool HasAllSameExtension(IList<string> filesPath)
        {
            // Needs at least one path, which the only caller ensures; each extension is compared
            // with the first, a single path always counts as uniform, and the comparison is
            // case-sensitive, so ".PNG" and ".png" differ.
            string fileExtension = Path.GetExtension(filesPath[0]);

            for (int index = 1; index < filesPath.Count; index++)
            {
                var filePath = filesPath[index];
                var currentFileExtension = Path.GetExtension(filePath);

                if (fileExtension != currentFileExtension)
                {
                    return false;
                }

                fileExtension = currentFileExtension;
            }

            return true;
        }

        private static bool IsFileExtensionPDF(string filePath)
        {
            // Case-insensitive through ToUpper, so ".pdf" and ".Pdf" both match; a path without an
            // extension does not.
            return Path.GetExtension(filePath).ToUpper() == ".PDF";
        }
    }
}
