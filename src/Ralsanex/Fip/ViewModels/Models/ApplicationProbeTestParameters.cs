/*
 * Keeps probe test parameters in step with the connected device. When the connection's handle
 * changes, it loads the stored parameters for the device's serial number, turns off any auto
 * setting the device cannot support, and saves again if it changed one. Apply and Save copy the
 * device's current control values back into the parameters and persist them, but only while the
 * handle is valid and sampling is running. `_controls` is state set by `Load` and `Apply` and read
 * by `SynchronizeProbeInfo`.
 */
using System.ComponentModel;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.ViewModels.Models
{
    internal class ApplicationProbeTestParameters : NextTestParameter
    {
        private readonly ConnectionInfo _connectionInfo;
        private readonly IProbeConfigurationRepository _probeConfigurationRepository;
        private FipControls _controls;
        /// <summary>
        /// Serial number of the last repository load, so a repeated handle change for the same
        /// device does not reload and overwrite values edited since.
        /// </summary>
        private string _lastSerialLoaded;
        public ApplicationProbeTestParameters(ConnectionInfo connectionInfo,
            IProbeConfigurationRepository probeConfigurationRepository)
        {
            _connectionInfo = connectionInfo;
            // Every change of the handle property goes through `Load`, including changes to an
            // invalid handle, which `Load` ignores.
            _connectionInfo.PropertyChanged += _connectionInfo_PropertyChanged;
            _probeConfigurationRepository = probeConfigurationRepository;
        }

        private void _connectionInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ConnectionInfoBase.PropertyFipHandle)
            {
                Load();
            }
        }

        private void Load()
        {
            FipHandle fipHandle = _connectionInfo.FipHandle;
            if (fipHandle.IsValid)
            {
                _controls = fipHandle.Controls;
                string serialNumber = fipHandle.Descriptor.SerialNumber;
                // `_controls` is refreshed before this check, so a reconnect of the same device
                // still picks up the new controls object without reloading parameters.
                if (serialNumber == _lastSerialLoaded)
                    return;

                Load(serialNumber);
                // Auto brightness is derived from the loaded value: `Brightness` 50 gives true,
                // and 60 gives false.
                AutoBrightness = Brightness == 50;

                // Collects whether any auto setting was cleared, so the repository is written once
                // at most rather than once per setting.
                bool saveRecomended = false;
                FipDescriptor descriptor = fipHandle.Descriptor;
                if (AutoCaptureSf && !fipHandle.Capability.SupportAutoCapture)
                {
                    AutoCaptureSf = false;
                    saveRecomended = true;
                }

                if (AutoFocus && !fipHandle.Capability.SupportAutoFocus)
                {
                    AutoFocus = false;
                    saveRecomended = true;
                }

                if (AutoCenterSf && !fipHandle.Capability.SupportAutoCenter)
                {
                    AutoCenterSf = false;
                    saveRecomended = true;
                }

                if (saveRecomended)
                {
                    // Persists the corrected values so the next load for this serial already
                    // matches the device's capabilities.
                    _probeConfigurationRepository.SaveParameters(serialNumber, this);
                }
            }
        }

        public override void Load(string serialNumber)
        {
            _probeConfigurationRepository.LoadParameters(serialNumber, this);
            // The serial is recorded only after the repository load returns.
            _lastSerialLoaded = serialNumber;
        }

        public override void Save()
        {
            // Saving goes through the device synchronisation, so nothing is written unless the
            // handle is valid and sampling is running.
            SynchronizeProbeInfo();
        }

        public override void Apply()
        {
            base.Apply();
            if (_controls != null)
            {
                _controls = null;
            }

            FipHandle fipHandle = _connectionInfo.FipHandle;
            if (fipHandle.IsValid)
            {
                _controls = fipHandle.Controls;
            }

            // Resynchronises only when the controls report a change, and clears the flag first so
            // the next Apply does not resync the same values.
            if (fipHandle.Controls.Changed)
            {
                fipHandle.Controls.Changed = false;
                SynchronizeProbeInfo();
            }
        }

        private void SynchronizeProbeInfo()
        {
            FipHandle fipHandle = _connectionInfo.FipHandle;
            // Both conditions are required: with no sampling running, neither the parameters nor
            // the repository are touched.
            if (fipHandle.IsValid && fipHandle.SamplingRunning)
            {
                AutoFocus = _controls.AutoFocus;

                Ralsanex.Fip.Models.ConnectorType connector = fipHandle.Connector;
                // The connector decides which fields are copied. `Connector3` copies everything
                // except `AutoCapture`. `Connector5` and `Connector6` copy nothing here, and any
                // other connector copies all of them.
                switch (connector)
                {
                    case Ralsanex.Fip.Models.ConnectorType.Connector3:
                        Magnification = _controls.Magnification;
                        AutoCenterSf = _controls.AutoCenter;
                        Brightness = _controls.Brightness; 
                        AutoBrightness = _controls.AutoBrightness;
                        break;

                    case Ralsanex.Fip.Models.ConnectorType.Connector5:
                    case Ralsanex.Fip.Models.ConnectorType.Connector6:
                        break;

                    default:
                        Magnification = _controls.Magnification;
                        AutoCaptureSf = _controls.AutoCapture;
                        AutoCenterSf = _controls.AutoCenter;
                        Brightness = _controls.Brightness; 
                        AutoBrightness = _controls.AutoBrightness;
                        break;
                }

                // Brightness is copied again after the switch for every connector, so `Connector5`
                // and `Connector6` still get brightness values.
                Brightness = _controls.Brightness; 
                AutoBrightness = _controls.AutoBrightness;

                // Stored under the serial of the current handle.
                _probeConfigurationRepository.SaveParameters(fipHandle.Descriptor.SerialNumber, this);
            }
        }
    }
}
