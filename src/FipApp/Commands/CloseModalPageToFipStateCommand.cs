/*
 * Closes a modal page, then asks the connection service to return to live video. GoToLiveVideoMode
 * is called after base.Execute whether or not the base closed the modal.
 */
using FipApp.States;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.ViewModels.Services;

namespace FipApp.Commands
{
    class CloseModalPageToFipStateCommand : CloseModalPageCommand
    {
        private readonly IConnectionService _connectionService;

        public CloseModalPageToFipStateCommand(ApplicationStatesSubject applicationStates, IConnectionService connectionService, IAnalyticsTracker analyticsTracker)
            : base(applicationStates, analyticsTracker)
        {
            _connectionService = connectionService;
        }


        public override void Execute(object parameter)
        {
            base.Execute(parameter);
            _connectionService.GoToLiveVideoMode();
        }
    }
}
