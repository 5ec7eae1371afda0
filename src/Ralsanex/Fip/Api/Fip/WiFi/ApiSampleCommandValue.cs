/*
 * Copies each probe sample received over WiFi into the handle's sample state and controls. After
 * the base class has taken in the new values, the status is updated from the malfunction flags, or
 * set to no-response when the probe did not answer. Battery, focus, capture-button, magnification
 * and update-count fields change only while the sample's connection status is Ready.
 */
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.WiFi;

namespace Ralsanex.Fip.Api.Fip.WiFi
{
    class ApiSampleCommandValue : SampleCommandValue
    {
        private readonly FipHandle _handle;
        private Magnification _magnification;

        public ApiSampleCommandValue(FipHandle handle)
        {
            _handle = handle;
        }

        public override void SampleUpdated(FipConnectionStatus probeStatus)
        {
            base.SampleUpdated(probeStatus);

            if (probeStatus != FipConnectionStatus.NoRespond)
            {
                // When the probe responded, its malfunction flags are passed on as a malfunction
                // code.
                _handle.Sample.UpdateProbeStatus((MalfunctionCode)MalfunctionFlags);
            }
            else
            {
                _handle.Sample.ConnectionStatus = FipConnectionStatus.NoRespond;
            }

            if (_handle.Sample.ConnectionStatus == FipConnectionStatus.Ready)
            {
                _handle.Sample.UpdateBattery(BatteryLevel, BatteryTemperature, BatteryConnected, _handle.Descriptor.Type);
                _handle.Sample.UpdateFocus(FocusLevel, _handle.Connector.IsMf(), AutoFocusManualOverride);
                _handle.Sample.AutoFocusInProgress = AutoFocusInProgress;
                _handle.Sample.AutoFocusTimeout = AutoFocusTimeout;
                // The pressed flag is only ever set here, never cleared, so a click stays recorded
                // until other code resets it.
                if (CaptureButtonClicked)
                {
                    _handle.Sample.CaptureButtonPressed = true;
                }

                // The numeric magnification is cast to the enum and kept in a field before being
                // handed to the controls.
                _magnification = (Magnification)Magnification;

                _handle.Controls.Update(_magnification, AutoFocusInProgress);
                // The count goes up only for Ready samples, so updates that are not Ready leave it
                // unchanged.
                _handle.Sample.UpdateCount++;
            }
        }
    }
}
