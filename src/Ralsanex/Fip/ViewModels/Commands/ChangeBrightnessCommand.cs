/*
 * Sets the probe's manual brightness from an integer value. The command is visible when the probe
 * supports brightness on a non-three-capture connector. It is enabled only while the API allows a
 * brightness change and auto brightness is off. Each sample update re-reads brightness and
 * recomputes status. Execute sends the latest value and raises ExecutionCompleted, while
 * ChangeCanExecute lets callers override Enabled.
 */
using System;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class ChangeBrightnessCommand : FipAutoCommand<int>
    {
        public static string PropertyBrightness = "Brightness";

        private bool _canExecute;
        /// <summary>
        /// Latest requested brightness. It is written on every Execute, including calls that return
        /// early.
        /// </summary>
        private volatile int _lastValue;
        private bool _threadRunning;
        
        public event EventHandler ExecutionCompleted;

        public ChangeBrightnessCommand(Models.ConnectionInfo connectionInfo, SampleSubject sampleSubject) : base(connectionInfo, sampleSubject)
        {
        }

        public override void Execute(object parameter)
        {
            _lastValue = Value;
            
            // While a call is running, a further Execute only records its Value in _lastValue and
            // returns. It neither calls the device nor raises ExecutionCompleted.
            if (_threadRunning)
                return;

            _threadRunning = true;

            ChangeBrightness();

            _threadRunning = false;

            ExecutionCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void ChangeBrightness()
        {
            // Sends _lastValue rather than Value.
            CmaxApi.Current.Fip.SetBrightness(ConnectionInfo.FipHandle, _lastValue);
        }

        public void ChangeCanExecute(bool canExecute)
        {
            // Repeated calls with the same flag are ignored. Otherwise Enabled mirrors the
            // argument directly.
            if (_canExecute == canExecute)
                return;
            
            _canExecute = canExecute;
            Enabled = _canExecute;
        }

        protected override void EnableState()
        {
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
                Text = Resources.Properties.Fip.Resources.Brightness;
                InError = false;
                // Manual brightness is editable only when the API allows a change and auto
                // brightness is off.
                Enabled = CmaxApi.Current.Fip.CanChangeBrightness(fipHandle) && !fipHandle.Controls.AutoBrightness;
            }
            else
                InvalidateCommand();
        }

        protected override void UpdateValueFromSample()
        {
            ChangeValue(ConnectionInfo.FipHandle.Controls.Brightness);
            // Status is recomputed on every sample, so switching auto brightness on disables this
            // command at the next sample.
            RefreshStatus();
        }
    }
}
