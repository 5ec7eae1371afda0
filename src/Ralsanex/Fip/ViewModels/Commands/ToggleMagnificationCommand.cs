/*
 * Cycles the probe's magnification and mirrors the probe's reported state in Text, Enabled and
 * Visible. UpdateSample reads the current magnification from the probe handle for each non-null
 * sample. It hides and disables the command for three-capture connectors, and disables it while
 * autofocus runs. Execute steps Normal to Double to Triple and back to Normal, then sends the
 * result through CmaxApi.
 */
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.ViewModels.Models;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class ToggleMagnificationCommand : ValidProbeStateCommand
    {
        public static string PropertyVisible = "Visible";

        /// <summary>
        /// Null until the first UpdateSample. Execute treats null like any unlisted value and sets
        /// Normal.
        /// </summary>
        private Magnification? _currentMagnification;
        private bool _visible;
        

        public ToggleMagnificationCommand(ConnectionInfo connectionInfo) : base(connectionInfo)
        {
            Text = Magnification.Normal.AsString();
        }

        public bool Visible
        {
            get { return _visible; }
            internal set { ChangeProperty(PropertyVisible, value, ref _visible); }
        }

        #region Commands

        protected override void EnableState()
        {
            // Every state refresh disables the command, so only UpdateSample can set Enabled to
            // true.
            Enabled = false;
        }

        public override void Execute(object parameter)
        {
            // Example: from Double the next value is Triple, and from Triple it wraps to Normal.
            if (_currentMagnification == Magnification.Normal)
                _currentMagnification = Magnification.Double;
            else if (_currentMagnification == Magnification.Double)
                _currentMagnification = Magnification.Triple;
            else
                _currentMagnification = Magnification.Normal;

            CmaxApi.Current.Fip.SetMagnification(ConnectionInfo.FipHandle, _currentMagnification.Value);
        }

        #endregion

        public void UpdateSample(FipSample sample)
        {
            if (sample == null)
                return;

            var magnification = ConnectionInfo.FipHandle.Controls.Magnification;
            _currentMagnification = magnification;

            // A three-capture connector keeps the command both disabled and hidden, whatever the
            // autofocus state.
            var isThreeCapture = ConnectionInfo.FipHandle.Connector.IsThreeCapture();
            Enabled = !sample.AutoFocusInProgress && !isThreeCapture;
            Visible = !isThreeCapture;
            Text = magnification.AsString();
        }
    }
}
