/*
 * Keeps the list of measure files in the repository folder in step with a cache of
 * CMaxArchiveFileModel entries keyed by file name. The cache controller holds the registered
 * names. On a cache miss this class opens the file in preview mode and builds a model with a
 * scaled thumbnail, and files that fail are recorded and kept out of later syncs. Save, delete and
 * move update both disk and cache. A background loop, switched by
 * SearchInBackgroundCMaxFilesInRepository, calls UpdateRepositoryChangesLazy every two seconds to
 * add or drop names and load one uncached item per pass. Events tell listeners about errors, added
 * or removed counts and corrupted files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FipMobile.File.Cache;
using FipMobile.Utilities;
using Ralsanex.Fip.Api.Files;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.Serialization;
using Ralsanex.Kernos.Optical;
using Ralsanex.Mvvm;

namespace FipMobile.Files
{
    public class CMaxMeasuresRepository : FileMeasureRepository
    {
        private readonly CacheController<CMaxArchiveFileModel> _cacheController;
        private readonly IImagesUtilities _imagesUtilities;
        /// <summary>
        /// Names of files whose preview could not be opened on a cache miss.
        /// UpdateRepositoryChangesLazy removes them from each directory listing so they are not
        /// registered again.
        /// </summary>
        private readonly List<string> _invalidMeasureType;

        private const int BackgroundSearchLoopDelay = 2000;
        private bool _isSearchingFilesInBackground;
        /// <summary>
        /// Kept separate from _isSearchingFilesInBackground so that turning the search off and on
        /// again, before the loop notices, reuses the running loop instead of starting a second
        /// one. Both flags are read and written under _backgroundSearchLock.
        /// </summary>
        private bool _isBackgroundSearchLoopRunning;
        private readonly object _backgroundSearchLock = new object();
        private readonly object _openLock;
        /// <summary>
        /// Position of the next item to load in UpdateRepositoryChangesLazy. It carries over
        /// between calls and is not reset when files are removed.
        /// </summary>
        private int _currentItemToCacheIndex;

        public IList CMaxFiles => _cacheController;

        /// <summary>
        /// Each event starts with an empty handler, so Invoke can be called without a null check.
        /// </summary>
        public event EventHandler<string> OnCRUDErrorHappened = (a, b) => { };
        public event EventHandler<int> OnFilesAddedInCMaxRepository = (a, b) => { };
        public event EventHandler<int> OnFilesRemovedFromCMaxRepository = (a, b) => { };
        public event EventHandler<string> OnCorruptedFileDetected = (a, b) => { };
        

        public CMaxMeasuresRepository(IFilesInfo filesInfo,
            IFileManagementComponent fileManagementComponent,
            CmaxFileCacheController cacheController,
            IImagesUtilities imagesUtilities,
            IUserMessageHandler userMessageHandler) : base(filesInfo, fileManagementComponent, userMessageHandler)
        {
            _cacheController = cacheController;
            _imagesUtilities = imagesUtilities;

            _openLock = new object();

            Refresh();
            _cacheController.OnCacheMiss += OnCacheMissHandler;
            _invalidMeasureType = new List<string>();
        }

        public void Refresh()
        {
            _cacheController.RegistredFilesName = GetMeasureFiles();
        }

        /// <summary>
        /// Returns null for a file that can't be opened and records its name, so the cache gets no
        /// model for it.
        /// </summary>
        private CMaxArchiveFileModel OnCacheMissHandler(object sender, string filePath)
        {
            Ralsanex.Mvvm.Log.LogInfo(this, $"CMax2 Measure Cache Miss on file: {Path.GetFileName(filePath)}");
            ICmaxMeasure measure = Open(filePath, true);
            if (measure == null)
            {
                var fileName = Path.GetFileName(filePath);
                _invalidMeasureType.Add(fileName);
            }

            if (measure != null) return CreateModel(measure);
            
            return null;
        }

        public override string Move(string sourceFilePath, string destinationFilePath)
        {
            var result = base.Move(sourceFilePath, destinationFilePath);
            Refresh();
            return result;
        }

        /// <summary>
        /// Looks for the file by name in the repository folder, but a caller-supplied path that
        /// exists takes priority, and reads happen one at a time under _openLock. If reading
        /// throws, the file is treated as corrupted: listeners get its name, it is deleted, a
        /// removal count of one is raised and null is returned.
        /// </summary>
        public override ICmaxMeasure Open(string filePath, bool openFilePreview)
        {
            string shortName;
            shortName = Path.GetFileName(filePath);
            string path = GetRepositoryFilePathFromFileName(shortName);
            
            if (System.IO.File.Exists(filePath))
            {
                path = filePath;
            }

            if (!System.IO.File.Exists(path))
            {
                return null;
            }

            try
            {
                lock (_openLock)
                {
                    return OpenFromAbsolutePath(path, openFilePreview);    
                }
            }
            catch (Exception e)
            {
                OnCorruptedFileDetected.Invoke(this, shortName);
                DeleteFile(path);
                OnFilesRemovedFromCMaxRepository.Invoke(this, 1);
                Log.LogException(this, e);
            }
            return null;
        }

        public override bool Save(ICmaxMeasure measure, bool overwrite)
        {
            if (measure == null)
                return false;

            if (measure.FileName.Length <= 0)
            {
                NotifyCrudError(FipResources.Get("InvalidFilename"));
                return false;
            }

            string filePath = measure.FilePath;
            // Without overwrite, an existing file is kept and the measure is saved under the next
            // free path from the base class.
            if (!overwrite && System.IO.File.Exists(filePath))
            {
                filePath = GetNextFilePath(filePath);
            }

            SaveFileErrorCode saveFileError = FileManagementComponent.CanSave(filePath);
            if (saveFileError != SaveFileErrorCode.NoError)
            {
                NotifyCrudError(saveFileError.AsString());
                return false;
            }
            
            try
            {
                measure.ChangeFilePath(filePath);
                var fileName = Path.GetFileName(measure.PreviousFilePath);
                // When overwriting under a new name, the old name's cache entry is dropped so the
                // renamed measure isn't listed twice. The new entry is set only after the write
                // succeeds.
                if (overwrite && !string.IsNullOrEmpty(fileName) && fileName != measure.FileName)
                {
                    _cacheController.Remove(fileName);
                }
                OpticalData saveData = measure.GetSaveData();
                FileWriterBase fileWriter = FileFactory.CreateWriter(saveData);
                fileWriter.Save(filePath);
                _cacheController.Set(measure.FileName, CreateModel(measure));
            }
            catch (Exception e)
            {
                Log.LogException(this, e);
                return false;
            }
            return true;

        }
        
        private CMaxArchiveFileModel CreateModel(ICmaxMeasure measure)
        {
            byte[] bytes = measure.GetPreviewDrawableBytes();
            byte[] thumbnailBytes = null;
            if (bytes != null)
            {
                thumbnailBytes = _imagesUtilities.ScaleImageJpeg(bytes, ApplicationParameters.ScaledImagePercentage, 80);
            }

            return new CMaxArchiveFileModel(measure) { FilePicture=thumbnailBytes };
        }

        /// <summary>
        /// All names are resolved before anything is deleted, so removing cache entries does not
        /// change which names the given indexes refer to. Returns true whatever each delete
        /// returns.
        /// </summary>
        public override bool DeleteFile(int[] indexes)
        {
            List<string> filesToDelete = new List<string>();
            foreach (int index in indexes)
            {
                filesToDelete.Add(_cacheController.GetRegistredFileNameAtIndex(index));
            }

            foreach (string file in filesToDelete)
            {
                DeleteFile(GetRepositoryFilePathFromFileName(file));
                _cacheController.Remove(file);
            }
            return true;
        }

        public override bool DeleteFile(FileModel file)
        {
            if (!base.DeleteFile(file)) return false;
            if (file is CMaxArchiveFileModel) _cacheController.Remove(file.FileName);
            return true;
        }

        public void UpdateRepositoryChangesLazy()
        {
            var directoryFiles = GetMeasureFiles();
            if (_invalidMeasureType.Count > 0)
            {
                foreach (var invalidMeasure in _invalidMeasureType)
                {
                    directoryFiles.Remove(invalidMeasure);
                }
            }
            
            // Stale names are those registered but no longer in the filtered listing. The removed
            // count is reported once per pass, and only when it is non-zero.
            var filesToRemove = new List<string>(_cacheController.RegistredFilesName
                .Where(filePath => !directoryFiles.Contains(filePath)));
            foreach (string path in filesToRemove)
            {
                _cacheController.Remove(path);
            }
            if (filesToRemove.Count > 0)
            {
                OnFilesRemovedFromCMaxRepository.Invoke(this, filesToRemove.Count());
            }

            var filesToAdd = new List<string>(directoryFiles
                .Where(filePath => !_cacheController.RegistredFilesName.Contains(filePath)));
            foreach (string path in filesToAdd)
            {
                _cacheController.Add(path);
            }
            if (filesToAdd.Count > 0)
            {
                OnFilesAddedInCMaxRepository.Invoke(this, filesToAdd.Count());
            }

            // Skips over items already cached, loads the first uncached one, then stops, so each
            // pass loads at most one item. For example, with five files, items 0 to 2 cached and
            // the index at 0, it advances to 3, calls RetrieveItem(3) and keeps 3 for the next
            // pass.
            object obj;
            do
            {
                obj = _cacheController.GetCachedItem(_currentItemToCacheIndex);
                if (obj == null)
                {
                    obj = _cacheController.RetrieveItem(_currentItemToCacheIndex);

                    break;
                }

                _currentItemToCacheIndex++;
            } while (_currentItemToCacheIndex < directoryFiles.Count);
        }

        

        public void SearchInBackgroundCMaxFilesInRepository(bool enable)
        {
            lock (_backgroundSearchLock)
            {
                if (enable && !_isSearchingFilesInBackground)
                {
                    _isSearchingFilesInBackground = true;
                    if (!_isBackgroundSearchLoopRunning)
                    {
                        _isBackgroundSearchLoopRunning = true;
                        Task.Run(() =>
                        {
                            SearchInBackgroundCMax2FilesInRepository_RecursiveTask(null);
                        });
                    }
                }
                else if (!enable && _isSearchingFilesInBackground)
                    _isSearchingFilesInBackground = false;
            }
        }

        /// <summary>
        /// Runs one pass, then reschedules itself with a two-second delay through ContinueWith. It
        /// stops only when it finds the search flag cleared, and then marks the loop as not running
        /// so a later enable can start a new one.
        /// </summary>
        private void SearchInBackgroundCMax2FilesInRepository_RecursiveTask(Task task)
        {
            lock (_backgroundSearchLock)
            {
                if (!_isSearchingFilesInBackground)
                {
                    _isBackgroundSearchLoopRunning = false;
                    return;
                }
            }
            UpdateRepositoryChangesLazy();
            Log.LogInfo(this, "Searching CMax2 files in background");
            Task.Delay(BackgroundSearchLoopDelay).ContinueWith(SearchInBackgroundCMax2FilesInRepository_RecursiveTask);
        }

        private void NotifyCrudError(string localizedErrorReason)
        {
            OnCRUDErrorHappened.Invoke(this, localizedErrorReason);
        }

        /// <summary>
        /// Reads, on the task runner, the cached item for each of the first ten registered names,
        /// or fewer if the list is shorter, and discards the results.
        /// </summary>
        public void UncacheFirstItems()
        {
            TaskRunner.Current.Run(() =>
            {
                var itemCount = Math.Min(10, _cacheController.RegistredFilesName.Count);
                for (int i = 0; i < itemCount; i++)
                {
                    _ = _cacheController.GetCachedItem(i);
                }
            });
        }

    }
}
