/*
 * Exposes the probe's auto-focus switch as a boolean auto command. Execute sends the current Value
 * to the probe. Each refresh recomputes whether the command is enabled, shown active, and showing
 * a timeout error. The value follows the device's auto-focus control whenever a new sample
 * arrives, through the base class.
 */
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class FipAutoFocusCommand: FipAutoCommand<bool>
    {
        /// <summary>
        /// Latches once a sample reports a timeout, so the error text stays until the next Execute
        /// or until auto focus is in progress again.
        /// </summary>
        private bool _timeoutSet;

        public FipAutoFocusCommand(Models.ConnectionInfo connectionInfo, SampleSubject sampleSubject): base(connectionInfo, sampleSubject) {}

        protected override void EnableState()
        {
            RefreshStatus();
        }

        public override void Execute(object parameter)
        {
            if(CanExecute(parameter)) {
                _timeoutSet = false;
                Mvvm.Log.LogInfo(this, "AutoFocusCommand: " + Value);
                CmaxApi.Current.Fip.SetAutoFocus(ConnectionInfo.FipHandle, Value);
            }
        }

        protected override void Refresh()
        {
            base.Refresh();
            RefreshStatus();
        }

        private void RefreshStatus()
        {
            var fipInfo = ConnectionInfo.FipHandle;
            if (fipInfo.Capability.SupportAutoFocus) {
                Enabled = CmaxApi.Current.Fip.CanChangeAutoFocus(fipInfo);
                if (fipInfo.Connector.IsThreeCapture()) {
                    // On three-capture connectors, magnification does not matter.
                    Active = Enabled && !fipInfo.Controls.PowerSaveMode && Value;
                } else {
                    // Otherwise auto focus is only shown active at 4x magnification.
                    Active = Enabled && Magnification == Device.Magnification.M4x && !fipInfo.Controls.PowerSaveMode && Value;
                }

                if(fipInfo.Sample.AutoFocusTimeout) {
                    Text = Resources.Properties.Fip.Resources.AutoFocusTimeout;
                    InError = true;
                    _timeoutSet = true;
                } else if (!_timeoutSet || fipInfo.Sample.AutoFocusInProgress) {
                    Text = Resources.Properties.Fip.Resources.AutoFocus;
                    InError = false;
                }
                Visible = true;
            } else {
                // Probes without auto-focus support invalidate the command instead of showing it.
                InvalidateCommand();
            }
        }

        protected override void UpdateValueFromSample()
        {
            ChangeValue(ConnectionInfo.FipHandle.Controls.AutoFocus);
        }
    }
}
