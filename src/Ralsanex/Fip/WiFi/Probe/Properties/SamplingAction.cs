/*
 * Polls the probe for a 15-byte status sample, writes the decoded fields into the
 * SampleCommandValue passed to Process, and then reports a connection status through
 * SampleUpdated. The byte layout is fixed by offset: focus level, auto-focus bits, capture button,
 * malfunction flags, magnification, calibration state, battery data and focus readiness. Logging
 * is throttled to one call in ten.
 */
using System;
using System.Diagnostics;

using Ralsanex.Fip.WiFi.Tcp;

using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.WiFi;

namespace Ralsanex.Fip.WiFi.Probe.Properties
{
    class SamplingAction : TcpAction
    {
        SampleCommandValue _commandValue;
        static int _logCount;

        public override int ReceiveLenght => 15;

        public SamplingAction()
            : base("GNewBun")
        {
            // A skippable action makes one attempt instead of up to three, and the socket provider
            // gives it a shorter connect timeout.
            CanSkip = true;
        }

        /// <summary>
        /// The value object must be set here before processing, since SubmitBuffer writes into it.
        /// </summary>
        public void Process(SampleCommandValue commandValue)
        {
            _commandValue = commandValue;
            Process();
        }

        protected override void SubmitBuffer(byte[] receivedBytes, int receiveSize)
        {
            base.SubmitBuffer(receivedBytes, receiveSize);
            // Partial replies update nothing, leaving the previous sample in place.
            if (receiveSize != ReceiveLenght)
                return;

            _commandValue.Warmingup = false;

            // BitConverter reads the two bytes in the machine's byte order.
            var FocusLevelRaw = BitConverter.ToInt16(receivedBytes, 0);
            if (FocusLevelRaw > 1000)
            {
                //probe is in calibration
                _commandValue.SampleUpdated(FipConnectionStatus.ProbeConnectedBusy);
                SetInError();
                return;
            }

            // Integer division drops the last digit: a raw 575 gives 57.
            _commandValue.FocusLevel = FocusLevelRaw / 10;

            // Byte 2 is a bit field, and each flag is tested on its own.
            _commandValue.AutoFocusInProgress = (receivedBytes[2] & 0x1) != 0;
            _commandValue.AutoFocusTimeout = (receivedBytes[2] & 0x2) != 0;
            _commandValue.AutoFocusManualOverride = (receivedBytes[2] & 0x4) != 0;

            _commandValue.CaptureButtonClicked = BitConverter.ToBoolean(receivedBytes, 3);
            _commandValue.MalfunctionFlags = BitConverter.ToInt32(receivedBytes, 4);

            _commandValue.Magnification = receivedBytes[8];

            var calibrationState = receivedBytes[9];
            _commandValue.BatteryLevel = receivedBytes[10];
            _commandValue.BatteryCharging = receivedBytes[11] == (byte)1;
            _commandValue.BatteryConnected = receivedBytes[12] == (byte)1;
            _commandValue.BatteryTemperature = receivedBytes[13];

            var focusReady = receivedBytes[14];

            var deviceStatus = FipConnectionStatus.Connected;
            // Calibration state 0 means busy; 1 sets warming up but stays connected; 2 is
            // connected; any other value is busy only while the focus-ready byte is 0. Warmingup
            // was cleared above, so only state 1 leaves it true.
            switch (calibrationState)
            {
                case 0:
                    deviceStatus = FipConnectionStatus.ProbeConnectedBusy;
                    break;
                case 1:
                    _commandValue.Warmingup = true;
                    break;
                case 2:
                    break;
                default:
                    if (focusReady == 0)
                        deviceStatus = FipConnectionStatus.ProbeConnectedBusy;
                    break;
            }
            _commandValue.SampleUpdated(deviceStatus);
        }

        protected override void Log(string action)
        {
            // The counter is static, so all sampling actions share it: calls 1, 11, 21 and so on
            // are logged, and the rest are dropped.
            _logCount %= 10;
            if (_logCount == 0)
            {
                base.Log(action);
            }
            _logCount++;
        }
    }
}
