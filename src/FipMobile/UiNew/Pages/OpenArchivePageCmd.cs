/*
 * Archive-opening command that also starts background indexing of the measure repository. Five
 * seconds after construction it starts the background search, unless the app is no longer
 * disconnected or the archive modal is open. On later CanExecute changes it stops the search once
 * either condition holds. The _started flag links the delayed start to the stop.
 */
using System.Threading.Tasks;
using FipApp.Commands;
using FipApp.States;
using FipMobile.Files;


namespace FipMobile.UiNew.Pages
{
    class OpenArchivePageCmd : OpenArchivePageCommand
    {
        private readonly ArchiveIndexingHeadStart _archiveIndexingHeadStart;
        private bool _started;

        public OpenArchivePageCmd(CMaxMeasuresRepository repository, ApplicationStatesSubject applicationStates)
            : base(applicationStates)
        {
            _archiveIndexingHeadStart = new ArchiveIndexingHeadStart(repository);

            // One-shot check after 5000 ms: if either stop condition holds at that moment, this
            // command never starts indexing.
            Task.Delay(5000).ContinueWith(t =>
            {
                if (MustStop()) { return; }

                _archiveIndexingHeadStart.Start();
                _started = true;
            });
        }

        public override void RaiseCanExecuteChanged()
        {
            base.RaiseCanExecuteChanged();

            // Before the delayed start has run there is nothing to stop, so the check is skipped.
            if (!_started) { return; }

            if (MustStop())
            {
                _started = false;
                _archiveIndexingHeadStart.Stop();
            }
        }

        private bool MustStop()
        {
            // Disconnected with modal None gives false, so indexing goes on. Any other application
            // state, or the Archive modal, gives true.
            return ApplicationStates.ApplicationState != ApplicationState.Disconnected || ApplicationStates.ModalState == ModalState.Archive;
        }

        class ArchiveIndexingHeadStart
        {
            private readonly CMaxMeasuresRepository _repository;

            public ArchiveIndexingHeadStart(CMaxMeasuresRepository repository)
            {
                _repository = repository;
            }

            public void Start()
            {
                // Start and Stop differ only in the flag passed to the repository's background
                // search.
                _repository.SearchInBackgroundCMaxFilesInRepository(true);
            }

            public void Stop()
            {
                _repository.SearchInBackgroundCMaxFilesInRepository(false);
            }
        }
    }
}
