/*
 * Command that puts the connection service into live video mode and is labelled with the LiveVideo
 * resource. Its CanExecute always returns true, yet Execute still checks CanExecute(null) before
 * switching.
 */
using FipApp.Commands;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.ViewModels.Services;

namespace Ralsanex.Fip.ViewModels.Commands
{
    internal class GoToLiveVideoCommand : ChangeStateCommand
    {
        public GoToLiveVideoCommand(TestsBinder testsBinder, IConnectionService connectionService)
            : base(testsBinder, connectionService, Ralsanex.Fip.Resources.Properties.Fip.Resources.LiveVideo)
        {
        }

        protected override bool CanExecute()
        {
            return true;
        }

        protected override void Execute()
        {
            if (!CanExecute(null)) return;

            ConnectionService.GoToLiveVideoMode();
        }
    }
}
