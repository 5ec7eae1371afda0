/*
 * Builds and sends one probe setting command, answered by a three-byte acknowledgement. Each
 * Initialize method picks a display name, a command prefix and a unit code, then passes its value
 * to SetExtensionUnit. SetExtensionUnit stores the name for logging and composes the command text,
 * and GetSendBytes sends that text instead of the action name. A setter must therefore be called
 * before each Process, and each call replaces the previous command.
 */
using System;

using Ralsanex.Fip.WiFi.Tcp;
using Ralsanex.Fip.Device;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.WiFi.Probe.Properties
{
    class SetExtensionUnitAction : TcpActionAck
    {
        /// <summary>
        /// These names only label the action in logs; they are not sent.
        /// </summary>
        private const string SetAutoCenterName = "SetAutoCenter";
        private const string SetAutoFocusName = "SetAutoFocus";
        private const string SetAutoCaptureName = "SetAutoCapture";
        private const string SetMagnificationName = "SetMagnification";
        private const string SetCaptureButtonName = "SetCaptureButton";
        private const string SetBrightnessName = "SetBrightness";
        private const string SetPowerSaveModeName = "SetPowerSaveMode";
        private const string SetFiberTypeName = "SetFiberType";
        private const string SetMfOverlayName = "SetMfOverlay";
        private const string SetTipName = "SetTip";
        private const string SetLedName = "SetLed";
        private const string SetConnectorName = "SetConnector";
        private const string SetCladdingSize = "SetCladdingSize";

        /// <summary>
        /// The prefix starts the command text. Most settings use the first one, while auto focus
        /// and brightness have their own.
        /// </summary>
        public const string SetExtensionUnitPrefix = "SXu";
        public const string SetAutoFocusPrefix = "SCt";
        public const string SetBrightnessPrefix = "SPu";

        /// <summary>
        /// Holds the last composed command; Reset does not clear it.
        /// </summary>
        string _command;
        public SetExtensionUnitAction() : base("SetExtensionUnit")
        { }

        protected override byte[] GetSendBytes()
            => EncodeString(_command);

        public void SetExtensionUnit<T>(string name, string prefix, ExtensionUnitProperty unit, T value)
        {
            SetExtensionUnit(name, prefix, (int)unit, value);
        }

        /// <summary>
        /// The command is the prefix followed by two characters decoded from the unit code and the
        /// value. For example, prefix SCt, unit 8 and true give SCt plus the characters for bytes 8
        /// and 1.
        /// </summary>
        public void SetExtensionUnit<T>(string name, string prefix, int unit, T value)
        {
            Name = name;
            // Convert.ToByte turns true and false into 1 and 0 and throws OverflowException for
            // numbers outside 0 to 255, so both unit and value must fit one byte.
            var bytes = new byte[] { Convert.ToByte(unit), Convert.ToByte(value) };
            _command = UpdateCommand(prefix, bytes);
            Ralsanex.Mvvm.Log.LogInfo(this, String.Format("SetExtensionUnit {0}: {1}", Name, value));
        }

        public void InitializeTip(int tipValue)
        {
            SetExtensionUnit(SetTipName, SetExtensionUnitPrefix, ExtensionUnitProperty.TipDevice, tipValue);
        }

        public void InitializeCaptureButton(bool captureset)
        {
            SetExtensionUnit(SetCaptureButtonName, SetExtensionUnitPrefix, ExtensionUnitProperty.CalEventAction, captureset);
        }

        public void InitializeBrightness(int brighness)
        {
            // Brightness uses a plain unit code 2 with its own prefix rather than an
            // ExtensionUnitProperty value.
            SetExtensionUnit(SetBrightnessName, SetBrightnessPrefix, 2, brighness);
        }

        public void InitializeMagnification(int magnification)
        {
            SetExtensionUnit(SetMagnificationName, SetExtensionUnitPrefix, ExtensionUnitProperty.MagNumberSetting, magnification);
        }

        public void InitializeConnector(int connector)
        {
            SetExtensionUnit(SetConnectorName, SetExtensionUnitPrefix, ExtensionUnitProperty.ConnectorSetting, connector);
        }

        public void InitializeAutoCenter(bool autoCenter)
        {
            SetExtensionUnit(SetAutoCenterName, SetExtensionUnitPrefix, ExtensionUnitProperty.ActiveMask, autoCenter);
        }

        public void InitializeAutoFocus(bool autoFocus)
        {
            // Auto focus likewise uses a plain unit code 8 with the SCt prefix.
            SetExtensionUnit(SetAutoFocusName, SetAutoFocusPrefix, 8, autoFocus);
        }

        public void InitializeAutoCapture(bool autoCapture)
        {
            SetExtensionUnit(SetAutoCaptureName, SetExtensionUnitPrefix, ExtensionUnitProperty.EnergyMask, autoCapture);
        }

        public void InitializeLed(int ledStateAndColor)
        {
            SetExtensionUnit(SetLedName, SetExtensionUnitPrefix, ExtensionUnitProperty.ProcessorCode, ledStateAndColor);
        }

        public void InitializePowerSaveMode(bool powerSave)
        {
            SetExtensionUnit(SetPowerSaveModeName, SetExtensionUnitPrefix, ExtensionUnitProperty.SensitivitySettings, powerSave);
        }

        public void InitializeMfOverlay(bool display)
        {
            SetExtensionUnit(SetMfOverlayName, SetExtensionUnitPrefix, ExtensionUnitProperty.GuideLineMask, display);
        }

        public void InitializeCladdingSize(int claddingSize)
        {
            SetExtensionUnit(SetCladdingSize, SetExtensionUnitPrefix, ExtensionUnitProperty.CladThreshold, claddingSize);
        }
    }
}
