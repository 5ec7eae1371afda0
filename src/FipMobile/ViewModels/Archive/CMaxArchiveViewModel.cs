/*
 * Drives the C-Max measurement archive list on top of the shared archive base. It listens to the
 * repository's add and remove events to ask the view to refresh. It starts the background file
 * scan on Enter and stops it on Close. A selected measurement is opened by path through a
 * debounced call that loads it on the UI thread and then closes the archive page. Dispose detaches
 * the repository events.
 */
using System;
using System.Collections;
using FipMobile.Files;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Mvvm;
using Ralsanex.Fip.Models.Analytics;

using FipMobile.Ui.Utilities;
using FipMobile.Ui.Controls.MultiselectView;
using Ralsanex.Fip.Models.Files;


namespace FipMobile.ViewModels.Archive
{
    class CMaxArchiveViewModel : ArchiveViewModel<CMaxMeasuresRepository>
    {
        private readonly CommandFactory _commandFactory;
        private readonly Debounce _openDebounce;
        private readonly IAnalyticsTracker analyticsTracker;

        public override event EventHandler NotifyToRefreshView = (a, b) => { };

        public CMaxArchiveViewModel(ShareFileCmd shareCommand, CMaxMeasuresRepository measureRepository, IUserMessageHandler userMessageViewModel, CommandFactory commandFactory, IAnalyticsTracker analyticsTracker) : base(shareCommand, measureRepository, userMessageViewModel)
        {
            _commandFactory = commandFactory;
            _openDebounce = new Debounce(1000, false);
            this.analyticsTracker = analyticsTracker;
            measureRepository.UncacheFirstItems();
            FileRepository.OnFilesAddedInCMaxRepository += OnFilesAddedInCMaxRepository;
            FileRepository.OnFilesRemovedFromCMaxRepository += OnFilesRemovedFromCMaxRepository;
            FileRepository.OnCorruptedFileDetected += FileRepositoryOnOnCorruptedFileDetected;
        }

        #region Overrides of BaseViewModel

        /// <summary>
        /// Detaches the three handlers added in the constructor, since the repository holds
        /// references to them and would otherwise keep raising into this instance.
        /// </summary>
        public override void Dispose()
        {
            FileRepository.OnFilesAddedInCMaxRepository -= OnFilesAddedInCMaxRepository;
            FileRepository.OnFilesRemovedFromCMaxRepository -= OnFilesRemovedFromCMaxRepository;
            FileRepository.OnCorruptedFileDetected -= FileRepositoryOnOnCorruptedFileDetected;

            base.Dispose();
        }

        /// <summary>
        /// Refreshes and lazily updates the repository on the calling thread, then requests the
        /// background scan through TaskRunner.Current.Run.
        /// </summary>
        public void Enter()
        {
            FileRepository.Refresh();
            FileRepository.UpdateRepositoryChangesLazy();
            TaskRunner.Current.Run(() => 
            {
                FileRepository.SearchInBackgroundCMaxFilesInRepository(true);
            });
        }

        public void Close()
        {
            FileRepository.SearchInBackgroundCMaxFilesInRepository(false);
        }

        #endregion

        public override IList Files
        {
            get
            {
                return FileRepository.CMaxFiles;
            }
        }

        /// <summary>
        /// Expects a CMaxArchiveFileModel; any other type becomes null through the as cast.
        /// </summary>
        public override void UserSelectedItem(NotifierObject item, int index)
        {
            OpenMesure(item as CMaxArchiveFileModel);
        }

        /// <summary>
        /// Entry point for opening by path. The work is wrapped in the debounce and moved to the UI
        /// thread, and the return value is whatever Debounce.Set reports.
        /// </summary>
        public bool OpenMesure(string filePath)
        {
            return _openDebounce.Set(() =>
            {
                TaskRunner.Current.RunOnUiThread(() =>
                {
                    OpenMesureImplementation(filePath);
                });
            });
        }

        private void OnFilesAddedInCMaxRepository(object sender, int numberOfFiles)
        {
            NotifyRefreshView();
        }

        private void OnFilesRemovedFromCMaxRepository(object sender, int numberOfFiles)
        {
            NotifyRefreshView();
        }

        private void NotifyRefreshView()
        {
            NotifyToRefreshView?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The analytics event is recorded for each selection before the debounce is consulted.
        /// </summary>
        private bool OpenMesure(CMaxArchiveFileModel file)
        {
            analyticsTracker.TrackEvent("OnOpenStoredCapture");
            return OpenMesure(FileRepository.GetFilePath(file.FileName));
        }

        /// <summary>
        /// Stops the background scan before loading. Load errors are only logged, and the finally
        /// block closes the archive modal page whether or not loading succeeded.
        /// </summary>
        private void OpenMesureImplementation(string filePath)
        {
            try
            {
                FileRepository.SearchInBackgroundCMaxFilesInRepository(false);

                var loadMeasureCmd = _commandFactory.GetCommand<LoadMeasureCommand>();
                loadMeasureCmd.Execute(filePath);
            }
            catch (Exception e)
            {
                Log.LogException(this, e);
            }
            finally
            {
                var cmd = _commandFactory.GetCommand<FipApp.Commands.CloseModalPageArchiveCommand>();
                cmd.Execute(null);
            }
        }

        private void FileRepositoryOnOnCorruptedFileDetected(object sender, string filename)
        {
        }
    }
}
