/*
 * Serialises commands for a WiFi probe and turns each one into calls on TCP actions obtained from
 * ActionFactory. ProcessCommand takes a lock, refuses most commands while the processor is in
 * error, then casts the CommandValue to the type that command expects and dispatches it to a
 * private handler. Extension-unit settings go through one cached SetExtensionUnitAction: an
 * Initialize call stores a setting, and ProcessExtensionUnit sends it and checks the reply.
 * Failures either trip the in-error state at once or, for sampling, heartbeat and live video, only
 * after a run of failures. Entering that state raises InError, and only a Connect command clears
 * it.
 */
using System;

using Ralsanex.Fip.Api.Fip.WiFi.Probe.Properties;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.WiFi.Probe.Analysis;
using Ralsanex.Fip.WiFi.Probe.Buffer;
using Ralsanex.Fip.WiFi.Probe.Connect;
using Ralsanex.Fip.WiFi.Probe.LiveVideo;
using Ralsanex.Fip.WiFi.Probe.Mpo;
using Ralsanex.Fip.WiFi.Probe.Properties;
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi
{
    public class CommandProcessor : ICommandProcessor
    {
        /// <summary>
        /// This is the source of every action not held in the fields below; the constructor also
        /// uses it to fetch those four.
        /// </summary>
        private readonly ActionFactory _actionFactory;
        private readonly ILiveVideoStrategy _liveVideoStrategy;
        /// <summary>
        /// This is fetched once and reused for every live video command, so any state the action
        /// keeps carries over from one frame to the next.
        /// </summary>
        private readonly LiveVideoAction _liveVideoAction;
        private readonly HeartbeatAction _heartbeatAction;
        private readonly SamplingAction _samplingAction;
        /// <summary>
        /// Every extension-unit handler shares this one instance. Each handler calls a single
        /// Initialize method on it and then ProcessExtensionUnit.
        /// </summary>
        private readonly SetExtensionUnitAction _setExtensionUnitAction;

        /// <summary>
        /// This guards every command except LiveVideo, and _liveVideoLock guards LiveVideo alone. A
        /// live video frame and one other command can therefore run at the same time, and both
        /// paths touch _inError and _consecutiveErrors.
        /// </summary>
        private readonly object _commandLock;
        private readonly object _liveVideoLock;

        /// <summary>
        /// The field is static, so one instance is shared by every CommandProcessor and returned by
        /// the property below.
        /// </summary>
        private static readonly AckCommandValue _ackCommandValue = new AckCommandValue();
        public AckCommandValue AckCommandValue => _ackCommandValue;

        /// <summary>
        /// It is raised each time SetInError(true) runs, including when the processor is already in
        /// error.
        /// </summary>
        public event EventHandler InError;

        /// <summary>
        /// When true, ProcessCommand refuses everything except Connect and Disconnect. Only Connect
        /// sets it back to false.
        /// </summary>
        private bool _inError;
        /// <summary>
        /// Failures from sampling, heartbeat and live video are counted together. A success from
        /// any of them resets the count, so only failures that come back to back across all three
        /// add up.
        /// </summary>
        private int _consecutiveErrors;

        /// <summary>
        /// The four frequently used actions are fetched here once, so later commands reuse the same
        /// instances.
        /// </summary>
        public CommandProcessor(ActionFactory actionFactory, ILiveVideoStrategy liveVideoStrategy)
        {
            _actionFactory = actionFactory;
            _liveVideoStrategy = liveVideoStrategy;

            _liveVideoAction = _actionFactory.Get<LiveVideoAction>();
            _heartbeatAction = _actionFactory.Get<HeartbeatAction>();
            _samplingAction = _actionFactory.Get<SamplingAction>();
            _setExtensionUnitAction = _actionFactory.Get<SetExtensionUnitAction>();
            _commandLock = new object();
            _liveVideoLock = new object();
        }

        /// <summary>
        /// Runs one command synchronously under the lock chosen for its type and writes results
        /// back into commandValue. commandValue must be the subtype that the matching case casts
        /// to, or the cast throws InvalidCastException. Heartbeat, ResetAutoFocus and
        /// ResetCaptureButton never read it, so null is accepted for them. A CommandType with no
        /// case goes through the switch and does nothing.
        /// </summary>
        public void ProcessCommand(CommandType commandType, CommandValue commandValue)
        {
            // Live video uses its own lock due to being
            // continuously called in a loop until stopped/disconnected

            lock (commandType == CommandType.LiveVideo ? _liveVideoLock : _commandLock)
            {
                // While in error, every command other than Connect and Disconnect returns here
                // without touching the probe. Connect is the only way out because it clears the
                // flag.
                if (_inError)
                {
                    if (commandType != CommandType.Connect && commandType != CommandType.Disconnect)
                    {
                        if (commandValue != null) commandValue.InError = true; // notifies client of in error
                        return;
                    }
                }

                switch (commandType)
                {
                    #region Connection and Live Video

                    case CommandType.Connect:
                        Connect((ConnectCommandValue)commandValue);
                        break;

                    case CommandType.Disconnect:
                        Disconnect((AckCommandValue)commandValue);
                        break;

                    case CommandType.LiveVideo:
                        UpdateLiveVideo((LiveVideoCommandValue)commandValue);
                        break;

                    #endregion

                    #region Property Queries

                    case CommandType.Sample:
                        UpdateSample((SampleCommandValue)commandValue);
                        break;
                    case CommandType.Heartbeat:
                        Heartbeat();
                        break;
                    case CommandType.SerialNumber:
                        GetSerialNumber((CommandValue<string>)commandValue);
                        break;
                    case CommandType.ProbeModel:
                        GetModel((CommandValue<string>)commandValue);
                        break;

                    #endregion

                    #region Extension Unit Settings

                    case CommandType.StartStream:
                        StartStream((AckCommandValue)commandValue);
                        break;
                    case CommandType.StopStream:
                        StopStream((AckCommandValue)commandValue);
                        break;
                    case CommandType.Brightness:
                        UpdateBrightness((AckCommandValue<int>)commandValue);
                        break;
                    case CommandType.ARCoatedAnalysis:
                        SetARCoatedAnalysis((AckCommandValue<bool>)commandValue);
                        break;
                    case CommandType.AutoFocus:
                        UpdateAutoFocus((AckCommandValue<bool>)commandValue);
                        break;
                    case CommandType.AutoCenter:
                        UpdateAutoCenter((AckCommandValue<bool>)commandValue);
                        break;
                    case CommandType.AutoCapture:
                        UpdateAutoCapture((AckCommandValue<bool>)commandValue);
                        break;
                    case CommandType.Magnification:
                        UpdateMagnification((AckCommandValue<int>)commandValue);
                        break;
                    case CommandType.Firmware:
                        UpdateFirmware((FirmwareCommandValue)commandValue);
                        break;

                        #endregion

                    #region Analysis

                    case CommandType.PolarityAnalysis:
                        SetPolarityAnalysis((AckCommandValue<bool>)commandValue);
                        break;
                    case CommandType.TestConfig:
                        SetTestConfig((TestConfigCommandValue)commandValue);
                        break;
                    case CommandType.SetTip:
                        SetTip((TipCommandValue)commandValue);
                        break;
                    case CommandType.Capture:
                        Capture((CaptureCommandValue)commandValue);
                        break;
                    case CommandType.CaptureLeft:
                    // All three MPO capture commands share one handler, and commandType is not
                    // passed on. Anything that tells them apart has to come from commandValue or
                    // the action itself.
                    case CommandType.CaptureMiddle:
                    case CommandType.CaptureRight:
                        MpoCapture((CaptureCommandValue)commandValue);
                        break;
                    case CommandType.Led:
                        UpdateLed((LedCommandValue)commandValue);
                        break;
                    case CommandType.ResetAutoFocus:
                        ResetAutoFocus();
                        break;
                    case CommandType.Connector:
                        UpdateConnector((AckCommandValue<int>)commandValue);
                        break;
                    case CommandType.PowerSaveMode:
                        SetPowerSaveMode((AckCommandValue<bool>)commandValue);
                        break;
                    case CommandType.ResetCaptureButton:
                        ResetCaptureButton();
                        break;
                    case CommandType.Autonomous:
                        SetAutonomousProbe((AutonomousCommandValue)commandValue);
                        break;
                    case CommandType.MfOverlay:
                        SetMfOverlay((AckCommandValue<bool>)commandValue);
                        break;
                    case CommandType.GetPolarityContinuityImage:
                        GetPolarityContinuityImage((ImageCommandValue)commandValue);
                        break;
                    case CommandType.GetOptions:
                        GetOptions((OptionCommandValue)commandValue);
                        break;
                    case CommandType.SetOptions:
                        SetOptions((OptionCommandValue)commandValue);
                        break;
                    case CommandType.CladdingSize:
                        SetCladdingSize((AckCommandValue<int>)commandValue);
                        break;
                    #endregion
                }
            }
        }

        private void SetCladdingSize(AckCommandValue<int> commandValue)
        {
            _setExtensionUnitAction.InitializeCladdingSize(commandValue.Value);
            ProcessExtensionUnit();
        }

        /// <summary>
        /// The action is fetched from the factory on each call, and its outcome is not examined, so
        /// a failure here leaves _inError unchanged.
        /// </summary>
        private void SetAutonomousProbe(AutonomousCommandValue commandValue)
        {
            var action = _actionFactory.Get<AutonomousAction>();
            action.CommandValue = commandValue;
            action.Process();
        }

        /// <summary>
        /// Sends the sample request and feeds the outcome into the failure count. If the sample
        /// reports the capture button was clicked, it then clears the button through the extension
        /// unit, and that reset can itself put the processor in error.
        /// </summary>
        private void UpdateSample(SampleCommandValue commandValue)
        {
            _samplingAction.Process(commandValue);
            UpdateConsecutiveErrors(_samplingAction);
            if (commandValue.CaptureButtonClicked) ResetCaptureButton();
        }

        /// <summary>
        /// The in-error state trips on the fourth failure in a row, not the first. After failures
        /// one, two and three the count only rises; the fourth makes it 4, which is over 3, so
        /// SetInError(true) fires and the count restarts at 0. Any success in between sets the
        /// count back to 0.
        /// </summary>
        private void UpdateConsecutiveErrors(TcpAction tcpAction)
        {
            if (tcpAction.InError)
            {
                _consecutiveErrors++;
                if (_consecutiveErrors > 3)
                {
                    SetInError(true);
                    _consecutiveErrors = 0;
                }
            }
            else
            {
                _consecutiveErrors = 0;
            }
        }

        /// <summary>
        /// The update's result is not examined here, so a failed update leaves _inError as it was.
        /// </summary>
        private void UpdateFirmware(FirmwareCommandValue commandValue)
        {
            var action = _actionFactory.Get<FirmwareUpdateProcessAction>();
            action.Update(commandValue);
        }

        /// <summary>
        /// A false return from Update puts the processor in error on the first failure, with no
        /// failure count.
        /// </summary>
        private void Capture(CaptureCommandValue commandValue)
        {
            if (!_actionFactory.Get<CaptureProcessAction>().Update(commandValue)) SetInError(true);
        }

        private void MpoCapture(CaptureCommandValue commandValue)
        {
            if (!_actionFactory.Get<MpoCaptureProcessAction>().Update(commandValue))
                SetInError(true);
        }

        /// <summary>
        /// This method is public, so it can be called directly, outside ProcessCommand's lock and
        /// in-error check. It stores whatever image the action returns, without any error check.
        /// </summary>
        public void GetPolarityContinuityImage(ImageCommandValue commandValue)
        {
            var action = _actionFactory.Get<GetSourceImageAction>();
            commandValue.Value = action.GetMpoImage();
        }

        private void SetPolarityAnalysis(AckCommandValue<bool> commandValue)
        {
            var action = _actionFactory.Get<SetPolarityAnalysisAction>();
            action.PolarityAnalysis = commandValue.Value;
            action.Process();
        }

        /// <summary>
        /// A fresh TestConfigProcessAction is built with the factory on each call rather than
        /// fetched from it.
        /// </summary>
        private void SetTestConfig(TestConfigCommandValue commandValue)
        {
            var action = new TestConfigProcessAction(_actionFactory);
            action.Update(commandValue);
        }

        private void SetTip(TipCommandValue commandValue)
        {
            _setExtensionUnitAction.InitializeTip(commandValue.Value);
            ProcessExtensionUnit();
        }

        /// <summary>
        /// Writes false to the capture button setting. It also runs after a sample reports a click
        /// and at the start of ResetAutoFocus.
        /// </summary>
        private void ResetCaptureButton()
        {
            _setExtensionUnitAction.InitializeCaptureButton(false);
            ProcessExtensionUnit();
        }

        private void UpdateBrightness(AckCommandValue<int> commandValue)
        {
            _setExtensionUnitAction.InitializeBrightness(commandValue.Value);
            ProcessExtensionUnit();
        }

        private void UpdateMagnification(AckCommandValue<int> commandValue)
        {
            _setExtensionUnitAction.InitializeMagnification(commandValue.Value);
            ProcessExtensionUnit();
        }

        private void UpdateConnector(AckCommandValue<int> commandValue)
        {
            _setExtensionUnitAction.InitializeConnector(commandValue.Value);
            ProcessExtensionUnit();
        }

        private void UpdateAutoCenter(AckCommandValue<bool> commandValue)
        {
            _setExtensionUnitAction.InitializeAutoCenter(commandValue.Value);
            ProcessExtensionUnit();
        }

        private void UpdateAutoFocus(AckCommandValue<bool> commandValue)
        {
            _setExtensionUnitAction.InitializeAutoFocus(commandValue.Value);
            ProcessExtensionUnit();
        }

        private void UpdateAutoCapture(AckCommandValue<bool> commandValue)
        {
            _setExtensionUnitAction.InitializeAutoCapture(commandValue.Value);
            ProcessExtensionUnit();
        }

        private void SetPowerSaveMode(AckCommandValue<bool> commandValue)
        {
            _setExtensionUnitAction.InitializePowerSaveMode(commandValue.Value);
            ProcessExtensionUnit();
        }

        /// <summary>
        /// Makes three extension-unit sends in order: capture button cleared, then auto focus off,
        /// then auto focus on. Each send can set the in-error state, but nothing checks that before
        /// the next one, so all three Process calls always run.
        /// </summary>
        private void ResetAutoFocus()
        {
            ResetCaptureButton();

            _setExtensionUnitAction.InitializeAutoFocus(false);
            ProcessExtensionUnit();

            _setExtensionUnitAction.InitializeAutoFocus(true);
            ProcessExtensionUnit();
        }

        private void UpdateLed(LedCommandValue commandValue)
        {
            _setExtensionUnitAction.InitializeLed(commandValue.Value);
            ProcessExtensionUnit();
        }

        private void SetMfOverlay(AckCommandValue<bool> commandValue)
        {
            _setExtensionUnitAction.InitializeMfOverlay(commandValue.Value);
            ProcessExtensionUnit();
        }

        /// <summary>
        /// This is the last step of every extension-unit handler. It sends what the preceding
        /// Initialize call stored and trips the in-error state on the first bad reply.
        /// </summary>
        private void ProcessExtensionUnit()
        {
            _setExtensionUnitAction.Process();
            SetInError(_setExtensionUnitAction);
        }

        /// <summary>
        /// Any one of three signs counts as failure: the action's InError, an unavailable socket,
        /// or, for an ack-based action, a reply that was not an ack. A good reply never clears an
        /// existing error.
        /// </summary>
        private void SetInError(TcpAction action)
        {
            var ackAction = action as TcpActionAck;

            if (action.InError || action.SocketUnavailable || (ackAction != null && !ackAction.IsAck))
            {
                SetInError(true);
            }
        }

        /// <summary>
        /// Stores the flag but raises the event only for true, so the clearing done by Connect
        /// raises nothing.
        /// </summary>
        private void SetInError(bool inError)
        {
            _inError = inError;

            if (inError) OnInError();
        }

        private void OnInError()
        {
            if (InError != null) InError(this, EventArgs.Empty);
        }

        /// <summary>
        /// Heartbeat failures count toward the shared failure count rather than tripping the error
        /// state at once.
        /// </summary>
        private void Heartbeat()
        {
            _heartbeatAction.Process();
            UpdateConsecutiveErrors(_heartbeatAction);
        }

        /// <summary>
        /// Options are copied back after Process whether or not it succeeded.
        /// </summary>
        private void GetOptions(OptionCommandValue commandValue)
        {
            var optionsAction = _actionFactory.Get<GetOptionsAction>();
            optionsAction.Process();
            commandValue.Value = optionsAction.Options;
        }

        private void SetOptions(OptionCommandValue commandValue)
        {
            var optionsAction = _actionFactory.Get<SetOptionsAction>();
            optionsAction.Options = commandValue.Value;
            optionsAction.Process();
        }

        /// <summary>
        /// The in-error state is cleared before connecting, and the connect outcome is not
        /// examined, so the processor leaves error even if this attempt fails. _consecutiveErrors
        /// is not reset here.
        /// </summary>
        private void Connect(ConnectCommandValue commandValue)
        {
            SetInError(false);

            var action = _actionFactory.Get<ConnectAction>();
            action.CommandValue = commandValue;
            action.Process();
        }

        /// <summary>
        /// ProbeSerial is copied whatever Process reported, and no result here changes _inError.
        /// </summary>
        private void GetSerialNumber(CommandValue<string> commandValue)
        {
            var getSerialAction = _actionFactory.Get<GetSerialNumberAction>();
            getSerialAction.Process();
            commandValue.Value = getSerialAction.ProbeSerial;
        }

        private void GetModel(CommandValue<string> commandValue)
        {
            var getModelAction = _actionFactory.Get<GetModelAction>();
            getModelAction.Process();
            commandValue.Value = getModelAction.ProbeModel;
        }

        /// <summary>
        /// The reply is reported through commandValue, but _inError is left as it is.
        /// </summary>
        private void Disconnect(AckCommandValue commandValue)
        {
            var action = _actionFactory.Get<DisconnectAction>();
            action.Process();
            UpdateAckCommandValue(action, commandValue);
        }


        private void StartStream(AckCommandValue commandValue)
        {
            var action = _actionFactory.Get<StartStreamAction>();
            action.Process();
            UpdateAckCommandValue(action, commandValue);
        }

        private void StopStream(AckCommandValue commandValue)
        {
            var action = _actionFactory.Get<StopStreamAction>();
            action.Process();
            UpdateAckCommandValue(action, commandValue);
        }

        /// <summary>
        /// Reset comes first so flags from an earlier use of the same value object do not survive.
        /// On error only InError is set, and the ack flags stay as Reset left them.
        /// </summary>
        private void UpdateAckCommandValue(TcpActionAck ackAction, AckCommandValue commandValue)
        {
            commandValue.Reset();

            if (ackAction.InError)
            {
                commandValue.InError = true;
            }
            else
            {
                commandValue.IsAck = ackAction.IsAck;
                commandValue.IsNak = ackAction.IsNak;
                commandValue.IsTry = ackAction.IsTry;
            }
        }

        /// <summary>
        /// Modified is only cleared here; the frame is processed the same way either way. Live
        /// video failures count toward the shared failure count, not an immediate error.
        /// </summary>
        private void UpdateLiveVideo(LiveVideoCommandValue commandValue)
        {
            if (_liveVideoStrategy.Modified)
            {
                // this should only occur on first Lv command after a setting has been changed
                _liveVideoStrategy.Modified = false;
            }

            _liveVideoAction.Process(commandValue);
            UpdateConsecutiveErrors(_liveVideoAction);
        }

        /// <summary>
        /// The result is not examined, so a failure leaves _inError unchanged.
        /// </summary>
        private void SetARCoatedAnalysis(AckCommandValue<bool> commandValue)
        {
            var action = _actionFactory.Get<SetARCoatedAction>();
            action.ARCoated = commandValue.Value;
            action.Process();
        }
    }
}
