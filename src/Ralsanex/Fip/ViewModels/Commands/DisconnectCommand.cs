/*
 * Disconnects the probe at the user's request, with no follow-up user message. Execute calls the
 * connection service without checking CanExecute. The button text comes from the Disconnect
 * resource.
 */
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.Services;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class DisconnectCommand : ValidStateCommand
    {
        private readonly IConnectionService _connectionService;
        
        public DisconnectCommand(IConnectionService connectionService)
        {
            _connectionService = connectionService;
            Text = Resources.Properties.Fip.Resources.Disconnect;
        }

        public override void Execute(object parameter)
        {
            _connectionService.Disconnect(DisconnectReason.RequestByUser, UserMessageType.None);
        }
    }
}
