/*
 * Collects details of the current platform, probe, power meter and location for a new test. The
 * setters change their values together and then increment UpdateCount. That counter is the only
 * property that raises a change notification, so observers watch it to learn that any of the info
 * changed. Each setter call bumps it once, even when the values are the same as before.
 * SupportThreeStepTriggerTip starts true and holds until SetProbeInfo reports the actual probe.
 */
using Ralsanex.Fip.Models.GeoLocation;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Tests
{
    public class NewTestInfo : NotifierObject
    {
        public static readonly string PropertyUpdateCount = "UpdateCount";

        private int _updateCount;

        public NewTestInfo()
        {
            // Assumes three-step support until probe info says otherwise, so FipTest picks
            // ThreePosition or Both before a probe is known.
            SupportThreeStepTriggerTip = true;
        }

        public int UpdateCount
        {
            get { return _updateCount; }
            private set { ChangeProperty(PropertyUpdateCount, value, ref _updateCount); }
        }
        public string PlatformSerialNumber { get; private set; }
        public string ProbeSerialNumber { get; private set; }
        public string ProbeModel { get; private set; }
        public string ProbeFirmwareVersion { get; private set; }
        public bool SupportThreeStepTriggerTip { get; private set; }
        public bool ProbeIsMfCapable { get; private set; }
        public GeoLocationModel Geolocation { get; private set; }
        public string PowerMeterSerialNumber { get; private set; }
        public string PowerMeterModel { get; private set; }

        public void SetGeolocation(GeoLocationModel geolocation)
        {
            Geolocation = geolocation;
            RefreshNewTestInfo();
        }

        public void SetPlatformSerialNumber(string serialNumber)
        {
            PlatformSerialNumber = serialNumber;
            RefreshNewTestInfo();
        }

        /// <summary>
        /// isMfReady feeds SupportThreeStepTriggerTip, and isMfCapable feeds ProbeIsMfCapable.
        /// </summary>
        public void SetProbeInfo(string serialNumber, string model, string firmwareVersion, bool isMfReady, bool isMfCapable)
        {
            ProbeSerialNumber = serialNumber;
            ProbeModel = model;
            ProbeFirmwareVersion = firmwareVersion;
            SupportThreeStepTriggerTip = isMfReady;
            ProbeIsMfCapable = isMfCapable;
            RefreshNewTestInfo();
        }

        public void SetPowerMeterInfo(string serialNumber, string model)
        {
            PowerMeterSerialNumber = serialNumber;
            PowerMeterModel = model;
            RefreshNewTestInfo();
        }

        private void RefreshNewTestInfo()
        {
            // Goes through the private setter, so every update raises the UpdateCount
            // notification.
            UpdateCount++;
        }
    }
}
