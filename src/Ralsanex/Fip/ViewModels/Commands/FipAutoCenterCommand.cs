/*
 * Toggles the probe's automatic centering. The command's value comes from the probe controls, and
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
    public class FipAutoCenterCommand : FipAutoCommand<bool>
    {
        public FipAutoCenterCommand(Models.ConnectionInfo connectionInfo, SampleSubject sampleSubject) : base(connectionInfo, sampleSubject)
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
            CmaxApi.Current.Fip.SetAutoCenter(fipHandle, Value);
        }

        protected override void Refresh()
        {
            base.Refresh();
            RefreshStatus();
        }

        private void RefreshStatus()
        {
            var fipHandle = ConnectionInfo.FipHandle;
            // Unsupported probes and three-capture connectors get the hidden, disabled state from
            // InvalidateCommand.
            if (fipHandle.Capability.SupportAutoCenter && !fipHandle.Connector.IsThreeCapture())
            {
                Enabled = CmaxApi.Current.Fip.CanChangeAutoCenter(fipHandle);
                // Active needs Enabled, magnification X1, power save off and Value true.
                Active = Enabled && Magnification == Magnification.X1
                                 && !fipHandle.Controls.PowerSaveMode && Value;
                Text = Resources.Properties.Fip.Resources.AutoCenter;
                InError = false;
                Visible = true;
            }
            else
                InvalidateCommand();
        }

        protected override void UpdateValueFromSample()
        {
            ChangeValue(ConnectionInfo.FipHandle.Controls.AutoCenter);
        }
    }
}
