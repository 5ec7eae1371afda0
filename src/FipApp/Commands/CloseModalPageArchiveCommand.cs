/*
 * Closes the archive modal page and returns the application to the Measure state. The state is set
 * before base.Execute, so it changes even when the base CanExecute flag leaves the modal open.
 */
using FipApp.States;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.ViewModels.Models;

namespace FipApp.Commands
{
    internal class CloseModalPageArchiveCommand : CloseModalPageCommand
    {
        private readonly TestsSubject _testsSubject;

        public CloseModalPageArchiveCommand(ApplicationStatesSubject applicationStates, TestsSubject testsSubject, IAnalyticsTracker analyticsTracker)
            : base(applicationStates, analyticsTracker)
        {
            _testsSubject = testsSubject;
        }

        public override void Execute(object parameter)
        {
            ApplicationStates.SetApplicationState(ApplicationState.Measure);

            base.Execute(parameter);
        }
    }
}
