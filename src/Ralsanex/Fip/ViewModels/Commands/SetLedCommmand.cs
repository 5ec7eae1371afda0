/*
 * Sets the probe LED through CmaxApi to the State and Color last given to ChangeValue. Callers
 * need to call ChangeValue before Execute, otherwise the default enum values are sent.
 */
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.ViewModels.Models;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class SetLedCommand : ValidProbeStateCommand
    {
        public SetLedCommand(ConnectionInfo connectionInfo) : base(connectionInfo)
        {
            Text = "";
        }

        public override void Execute(object parameter)
        {
            // Unlike the other probe commands here, Execute does not check CanExecute first.
            CmaxApi.Current.Fip.SetLed(ConnectionInfo.FipHandle, State, Color);
        }

        public FipLedState State { get; private set; }

        public FipLedColor Color { get; private set; }

        public void ChangeValue(FipLedState state, FipLedColor color)
        {
            State = state;
            Color = color;
        }
    }
}
