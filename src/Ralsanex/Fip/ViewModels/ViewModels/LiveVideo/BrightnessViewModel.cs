/*
 * Tracks the probe's brightness and enables or disables the automatic and manual brightness
 * commands. Samples from the probe refresh the value, and a user change is pushed through the
 * change command. Until that command completes, incoming samples are ignored, so they cannot
 * overwrite the pending value. Losing the probe handle resets the displayed value to 50.
 */
using System;
using System.ComponentModel;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.LiveVideo
{
    public class BrightnessViewModel : BaseViewModel
    {
        public static string PropertyBrightness = "Brightness";
        public static string PropertyCanChangeBrightness = "CanChangeBrightness";
        public static string PropertyIsAutomatic = "IsAutomatic";
        public static string PropertyAutoBrightnessCommand = "AutoBrightnessCommand";
        public static string PropertyChangeBrightnessCommand = "ChangeBrightnessCommand";

        private readonly ConnectionInfo _connectionInfo;
        private int _brightness;
        private bool _isAutomatic;
        private bool _canChangeBrightness;
        /// <summary>
        /// True from ChangeBrightness until a command completes; while it is set, UpdateSample does
        /// nothing.
        /// </summary>
        private bool _changingBrightness;

        public BrightnessViewModel(ConnectionInfo connectionInfo, AutoBrightnessCommand autoBrightnessCommand, ChangeBrightnessCommand changeBrightnessCommand)
        {
            _connectionInfo = connectionInfo;

            AutoBrightnessCommand = autoBrightnessCommand;
            // Both commands report completion through the same handler, which reads the new value
            // from the change command.
            AutoBrightnessCommand.ExecutionCompleted += ChangeBrightnessCommand_ExecutionCompleted;

            ChangeBrightnessCommand = changeBrightnessCommand;
            ChangeBrightnessCommand.ExecutionCompleted += ChangeBrightnessCommand_ExecutionCompleted;

            _connectionInfo.PropertyChanged += _connectionInfo_PropertyChanged;

            Brightness = 50;
            // Called explicitly so the command states are set even when the setter above triggered
            // no refresh.
            RefreshIsAutomatic();
        }

        private void _connectionInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ConnectionInfoBase.PropertyFipHandle)
            {
                // An invalid handle means the probe is gone; 50 is also the value that
                // RefreshIsAutomatic treats as automatic.
                if (!_connectionInfo.FipHandle.IsValid)
                {
                    Brightness = 50;
                }
            }
        }

        public AutoBrightnessCommand AutoBrightnessCommand { get; private set; }

        public ChangeBrightnessCommand ChangeBrightnessCommand { get; private set; }

        public bool IsAutomatic
        {
            get { return _isAutomatic; }
            set { ChangeProperty(PropertyIsAutomatic, value, ref _isAutomatic); }
        }

        public int Brightness
        {
            get { return _brightness; }
            private set
            {
                // The command states are recomputed only when ChangeProperty reports that the
                // value actually changed.
                if (ChangeProperty(PropertyBrightness, value, ref _brightness))
                {
                    RefreshIsAutomatic();
                }
            }
        }

        public void ChangeBrightness(int brightness)
        {
            // Requests are dropped silently while there is no sample or autofocus is running.
            if (!CanChangeBrightness)
                return;

            _changingBrightness = true;
            ChangeBrightnessCommand.ChangeValue(brightness);
        }

        public bool CanChangeBrightness
        {
            get { return _canChangeBrightness; }
            private set { ChangeProperty(PropertyCanChangeBrightness, value, ref _canChangeBrightness); }
        }

        private void RefreshIsAutomatic()
        {
            var handle = _connectionInfo.FipHandle;
            // Controls are disabled when the handle has no sample yet or an autofocus is in
            // progress.
            bool handleOrSampleNull = handle.Sample == null || handle.Sample.AutoFocusInProgress;

            // Automatic means the probe's brightness control sits exactly at 50. For example, a
            // value of 50 gives true, so the auto command is disabled because it would have
            // nothing to do.
            IsAutomatic = handle.Controls.Brightness == 50;

            AutoBrightnessCommand.ChangeCanExecute(!IsAutomatic && !handleOrSampleNull);

            CanChangeBrightness = !handleOrSampleNull;

            ChangeBrightnessCommand.ChangeCanExecute(CanChangeBrightness);
        }

        public void UpdateSample(FipSample sample)
        {
            // Skipping while a change is pending keeps a stale sample from snapping the displayed
            // value back before the command finishes.
            if (sample == null || _changingBrightness)
            {
                return;
            }

            RefreshIsAutomatic();

            // The value comes from the handle's controls, not from the sample passed in; the
            // sample only gates the update.
            var brightness = _connectionInfo.FipHandle.Controls.Brightness;

            Brightness = brightness;
        }

        private void ChangeBrightnessCommand_ExecutionCompleted(object sender, EventArgs e)
        {
            Brightness = ChangeBrightnessCommand.Value;
            // Cleared after Brightness is set, so samples resume only once the commanded value is
            // in place.
            _changingBrightness = false;
        }
    }
}
