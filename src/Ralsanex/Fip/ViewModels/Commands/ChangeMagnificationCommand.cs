/*
 * Sets the probe magnification from the command value. Every value change updates the command's
 * displayed text from the magnification. The value follows the probe controls only while the probe
 * is live and physically active.
 */
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class ChangeMagnificationCommand : FipAutoCommand<Magnification>
    {
        public ChangeMagnificationCommand(Models.ConnectionInfo connectionInfo, SampleSubject sampleSubject) : base(connectionInfo, sampleSubject)
        {
        }

        public override bool ChangeValue(Magnification value)
        {
            // Text is updated before the base call on every change, whatever the base returns.
            Text = value.AsString();
            return base.ChangeValue(value);
        }

        public override void Execute(object parameter)
        {
            CmaxApi.Current.Fip.SetMagnification(ConnectionInfo.FipHandle, Value);
        }

        protected override void UpdateValueFromSample()
        {
            var connectionStatus = ConnectionInfo.FipHandle.Sample.ConnectionStatus;
            // In any other connection status the command keeps its last magnification.
            if (connectionStatus == FipConnectionStatus.LivePhysicallyActive)
                ChangeValue(ConnectionInfo.FipHandle.Controls.Magnification);
        }
    }
}
