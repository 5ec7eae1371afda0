/*
 * Binds the probe's automatic-brightness control to a boolean command. The command's value comes
 * from the probe controls, and it is shown only when the probe supports brightness and the
 * connector is not three-capture. On execute it sends a setting through the Fip API and then
 * raises ExecutionCompleted. The BrightnessAutoPriority flag of the probe controls decides two
 * things: whether that setting is the value or a fixed true, and how ChangeCanExecute maps its
 * argument to Enabled.
 */
using System;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class AutoBrightnessCommand : FipAutoCommand<bool>
    {
        private bool _canExecute;

        public event EventHandler ExecutionCompleted;
        
        public AutoBrightnessCommand(Models.ConnectionInfo connectionInfo, SampleSubject sampleSubject) : base(connectionInfo, sampleSubject)
        {
        }

        public override void Execute(object parameter)
        {
            var fipHandle = ConnectionInfo.FipHandle;
            // With auto priority the current Value is sent as is. Without it, true is always sent,
            // so executing can only switch auto brightness on.
            if (fipHandle.Controls.BrightnessAutoPriority)
                CmaxApi.Current.Fip.SetAutoBrightness(fipHandle, Value);
            else
                CmaxApi.Current.Fip.SetAutoBrightness(fipHandle, true);

            ExecutionCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void ChangeCanExecute(bool canExecute)
        {
            // Under auto priority the argument is inverted: ChangeCanExecute(true) gives Enabled
            // false and ChangeCanExecute(false) gives Enabled true. Without priority, Enabled
            // takes the argument directly.
            if (ConnectionInfo.FipHandle.Controls.BrightnessAutoPriority)
                _canExecute = !canExecute;
            else
                _canExecute = canExecute; 
            Enabled = _canExecute;
        }

        protected override void EnableState()
        {
            RefreshStatus();
        }

        protected override void Refresh()
        {
            base.Refresh();
            RefreshStatus();
        }

        private void RefreshStatus()
        {
            var fipHandle = ConnectionInfo.FipHandle;
            var capability = fipHandle.Capability;
            if (capability.SupportBrightness && !fipHandle.Connector.IsThreeCapture())
            {
                Visible = true;
                Active = true;
                Text = Resources.Properties.Fip.Resources.AutoBrightness;
                InError = false;
                // A refresh sets Enabled only under auto priority. Otherwise Enabled keeps
                // whatever ChangeCanExecute last assigned.
                if (fipHandle.Controls.BrightnessAutoPriority)
                    Enabled = CmaxApi.Current.Fip.CanChangeBrightness(fipHandle) && fipHandle.Controls.AutoBrightness;
            }
            else
                InvalidateCommand();
        }

        protected override void UpdateValueFromSample()
        {
            ChangeValue(ConnectionInfo.FipHandle.Controls.AutoBrightness);
        }
    }
}
