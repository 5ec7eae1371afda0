/*
 * Resets the probe's autofocus through CmaxApi on the connection's FipHandle. It does nothing when
 * CanExecute, which returns the current Enabled value, is false.
 */
using Ralsanex.Fip.Api;
using Ralsanex.Fip.ViewModels.Models;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class ResetAutoFocusCommand : ValidProbeStateCommand
    {
        public ResetAutoFocusCommand(ConnectionInfo connectionInfo) : base(connectionInfo)
        {
        }

        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            CmaxApi.Current.Fip.ResetAutoFocus(ConnectionInfo.FipHandle);
        }
    }
}
