/*
 * Base for probe commands. EnableState sets Enabled from whether the connection's FipHandle is
 * valid, and CanExecute returns the stored Enabled value without refreshing it first.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.ViewModels.Models;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public abstract class ValidProbeStateCommand : ValidStateCommand
    {
        protected readonly ConnectionInfo ConnectionInfo;

        protected ValidProbeStateCommand(ConnectionInfo connectionInfo)
        {
            ConnectionInfo = connectionInfo;
        }

        protected override void EnableState()
        {
            Enabled = ConnectionInfo.FipHandle.IsValid;
        }

        public override bool CanExecute(object parameter)
        {
            // Skips the base RefreshState, so the result reflects the last refresh or assignment,
            // not the handle's current validity.
            return Enabled;
        }
    }
}
