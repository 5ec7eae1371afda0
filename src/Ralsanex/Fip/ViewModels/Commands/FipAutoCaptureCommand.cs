/*
 * Toggles the probe's automatic capture. The command's value comes from the probe controls, and
 * Execute sends it through the Fip API after a CanExecute check. Status is recomputed on
 * enable-state and on Refresh, after the base refresh.
 */
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class FipAutoCaptureCommand : FipAutoCommand<bool>
    {
        public FipAutoCaptureCommand(Models.ConnectionInfo connectionInfo, SampleSubject sampleSubject) : base(connectionInfo, sampleSubject)
        {
        }

        protected override void EnableState()
        {
            RefreshStatus();
        }

        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;
            
            var fipHandle = ConnectionInfo.FipHandle;
            CmaxApi.Current.Fip.SetAutoCapture(fipHandle, Value);
        }

        protected override void Refresh()
        {
            base.Refresh();
            RefreshStatus();
        }

        private void RefreshStatus()
        {
            var fipHandle = ConnectionInfo.FipHandle;
            // Unsupported probes and MF connectors get the hidden, disabled state from
            // InvalidateCommand.
            if (fipHandle.Capability.SupportAutoCapture && !fipHandle.Connector.IsMf())
            {
                Enabled = CmaxApi.Current.Fip.CanChangeAutoCapture(fipHandle);
                // Active needs Enabled, magnification X1, power save off and Value true.
                Active = Enabled && Magnification == Magnification.X1
                                 && !fipHandle.Controls.PowerSaveMode && Value;
                Text = Resources.Properties.Fip.Resources.AutoCapture;
                InError = false;
                Visible = true;
            }
            else
                InvalidateCommand();
        }

        protected override void UpdateValueFromSample()
        {
            ChangeValue(ConnectionInfo.FipHandle.Controls.AutoCapture);
        }
    }
}
