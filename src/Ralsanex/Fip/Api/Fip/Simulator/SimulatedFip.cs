/*
 * Holds the state of one simulated probe, built from its SimulationConfig.Fip entry, and exposes
 * it as properties that callers read and set. Setters that change what the live image would show
 * set a dirty flag under a lock. LiveVideoNeedsRefresh reads and clears that flag, and it also
 * checks whether the results have changed. Setting AutoFocus while idle starts a focus sweep. Each
 * later call to Update moves the focus level one step, first down toward a low value and then up
 * to a high one, until the sweep ends and may press the capture button. Outside a sweep, Update
 * only cycles the noise added to the reported focus level.
 */
using System;

using Ralsanex.Fip.Api.Fip.WiFi.Probe.Analysis;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Models;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
    internal class SimulatedFip
    {
        /// <summary>
        /// Sweep steps run from minus this maximum up to it; the two increments are the per-Update
        /// step sizes that AutoFocusSpeed chooses between.
        /// </summary>
        private const int FocusSequenceMaximum = 10;
        private const int FocusSequenceNormalIncrement = 1;
        private const int FocusSequenceFastIncrement = 5;
        /// <summary>
        /// Focus values the sweep travels between: down to the low value, then up to the high one.
        /// </summary>
        private const int FocusLowValue = 200;
        private const int FocusHighValue = 800;
        /// <summary>
        /// Noise climbs by the increment up to this level, then jumps to minus the level, so its
        /// absolute value swings 0..25..0..25 when added to FocusLevel.
        /// </summary>
        private const int FocusNoiseLevel = 25;
        private const int FocusNoiseIncrement = 5;

        /// <summary>
        /// Guards only _liveVideoDirty, so a setter marking it dirty cannot be lost between the
        /// read and the clear in LiveVideoNeedsRefresh.
        /// </summary>
        private readonly object _syncRoot = new object();

        private readonly DelayMode _delayMode;
        private readonly SimulationConfig.Fip _fipConfig;
        private int _brightness;
        private int _sequence;
        private int _focusLevel;
        private int _focusNoise;
        /// <summary>
        /// Focus level when the sweep began; the downward half of a Normal-mode sweep starts from
        /// it.
        /// </summary>
        private int _savedLevel;
        private ProcessingStatus _state;
        private Magnification _magnification;
        private bool _autoFocus;
        private FiberType _fiberType;
        private bool _mfOverlay;
        private bool _streamRunning;
        private bool _captureButton;
        private SimulationResults _simulationResults;
        /// <summary>
        /// Change date of the results last adopted; ResultsChanged compares it to notice edits made
        /// to the same results object.
        /// </summary>
        private DateTime _resultsLastChangeDate;
        /// <summary>
        /// Stamped when the stream starts; AutoFocusSpeed uses it to slow the sweep during the
        /// first two seconds of auto capture.
        /// </summary>
        private DateTime _liveVideoStartTime;

        private bool _liveVideoDirty;

        public SimulatedFip(SimulationConfig.Fip fipConfig)
        {
            _fipConfig = fipConfig;
            // Delay mode is read through the parent config, so ParentConfig must already be set,
            // as SimulationConfig.Load and SimulationEnvironment.Setup do.
            _delayMode = fipConfig.ParentConfig.DelayMode;

            Model = ProbeName.AsString(fipConfig.FipType);
            FwVersion = fipConfig.GetFirmwareVersion();
            HwVersion = fipConfig.GetHardwareVersion();

            
            ProbeReadiness = ProbeReadiness.FullyAssembled;
            BatteryLevel = 50;
            // Setting Brightness through its setter also marks the live video dirty, so the first
            // refresh check reports true.
            Brightness = 50;

            AutonomousStateMachine = new AutonomousStateMachine(fipConfig.RunAutonomously);

            RefreshResults();
        }

        internal string Serial
        {
            get { return _fipConfig.SerialNumber; }
        }

        internal string Model { get; private set; }

        internal Models.Fip.FipMode FipMode
        {
            get { return _fipConfig.FipMode; }
        }

        internal ProbeType FipType
        {
            get { return _fipConfig.FipType; }
        }

        internal Version FwVersion { get; private set; }
        internal Version HwVersion { get; private set; }
        internal bool ChinaLock
        {
            get { return _fipConfig.ChinaLock; }
        }

        internal MalfunctionCode MalfunctionFlags { get; private set; }
        internal CriticalErrorCode CriticalErrorCode { get; private set; }
        internal ProbeReadiness ProbeReadiness { get; set; }
        internal bool Connected { get; set; }
        internal PowerMode PowerMode { get; set; }

        internal int BatteryLevel { get; set; }
        internal bool BatteryCharging { get; private set; }
        internal bool BatteryConnected { get; private set; }
        internal byte BatteryTemperature { get; private set; }
        
        internal LedState LedState { get; set; }
        internal LedColor LedColor { get; set; }

        internal bool StreamRunning
        {
            get { return _streamRunning; }
            set
            {
                // Starting the stream stamps the start time, switches power to focusing and
                // illumination, and asks the state machine to simulate a capture; stopping only
                // clears the flag.
                _streamRunning = value;
                if (_streamRunning)
                {
                    _liveVideoStartTime = DateTime.UtcNow;
                    PowerMode = PowerMode.FocusingAndIlluminationOn;
            
                    AutonomousStateMachine.SimulateCapture();
                }
            }
        }

        internal byte ProcessingState { get { return (byte) _state; } }

        /// <summary>
        /// Reported level is the true level plus the absolute noise, e.g. level 500 with noise -15
        /// reads 515.
        /// </summary>
        internal short FocusLevel { get { return (short) (_focusLevel + Math.Abs(_focusNoise)); } }

        internal void SetFocusLevel(short level)
        {
            _focusLevel = level;
            // Marking the module as responded also ends any sweep in progress, since Update only
            // steps while accepting configuration updates.
            _state = ProcessingStatus.ModuleResponded;
        }

        internal Magnification Magnification
        {
            get { return _magnification; }
            set
            {
                _magnification = value;
                // Changing magnification during a sweep ends it as responded.
                if (_state == ProcessingStatus.AcceptingConfigurationUpdates)
                    _state = ProcessingStatus.ModuleResponded;
                SetLiveVideoDirty();
            }
        }

        internal bool AutoCenter { get; set; }

        internal bool AutoFocus
        {
            get { return _autoFocus; }
            set
            {
                _autoFocus = value;
                // Turning autofocus off always resets to idle; turning it on starts a sweep only
                // from idle and otherwise leaves the state as it is.
                if (!_autoFocus)
                    _state = ProcessingStatus.InactiveAndReady;
                else if (_state == ProcessingStatus.InactiveAndReady)
                {
                    // The sweep starts at -10 and remembers the current level as the start of its
                    // downward half.
                    _sequence = -FocusSequenceMaximum;
                    _savedLevel = _focusLevel;
                    _state = ProcessingStatus.AcceptingConfigurationUpdates;
                }
            }
        }

        internal bool AutoCapture { get; set; }

        internal int Brightness
        {
            get { return _brightness; }
            set
            {
                _brightness = value;
                SetLiveVideoDirty();
            }
        }

        internal bool CaptureButton
        {
            get { return _captureButton; }
            set
            {
                _captureButton = value;
                // Releasing the button tells the state machine the press was dismissed; pressing
                // it has no side effect here.
                if (!_captureButton)
                    AutonomousStateMachine.CaptureButtonPressDismissed();
            }
        }

        internal int CladdingSize { get; set; }

        internal FiberType FiberType
        {
            get { return _fiberType; }
            set
            {
                _fiberType = value;
                SetLiveVideoDirty();
            }
        }

        internal bool MfOverlay
        {
            get { return _mfOverlay; }
            set
            {
                // Unlike the other image setters, only a real change marks the video dirty.
                if (_mfOverlay != value)
                {
                    _mfOverlay = value;
                    SetLiveVideoDirty();
                }
            }
        }

        internal Tip Tip { get; set; }
        internal bool PolarityEnabled { get; set; }
        internal bool ARCoating { get; set; }
        internal ImagePosition SourceField { get; set; }

        internal SourceStatus GetSourceStatus()
        {
            // SourceField's numeric value picks the position in the SourceResults pattern.
            return Results.GetSourceStatus((int) SourceField);
        }

        internal AutonomousStateMachine AutonomousStateMachine { get; private set; }
        internal SimulationResults Results
        {
            get
            {
                // Results are re-adopted lazily whenever the config holds a different object or
                // its ChangeDate moved.
                if (ResultsChanged())
                    RefreshResults();
                return _simulationResults;
            }
        }

        internal uint Options { get; set; }

        private void RefreshResults()
        {
            // Adopts the config's own results object rather than a copy and attaches a new
            // MpoConnector built from it, so the config's object carries that connector too.
            _simulationResults = _fipConfig.Results;
            _simulationResults.MpoConnector = new MpoConnector(_simulationResults);
            _resultsLastChangeDate = _fipConfig.Results.ChangeDate;
        }
        private bool ResultsChanged()
        {
            return (!ReferenceEquals(_simulationResults, _fipConfig.Results) || _resultsLastChangeDate != _fipConfig.Results.ChangeDate);
        }

        internal bool LiveVideoNeedsRefresh()
        {
            lock (_syncRoot)
            {
                // Only checks for changed results without adopting them, so a results change keeps
                // this returning true until Results is read.
                bool b = (_liveVideoDirty || ResultsChanged());
                _liveVideoDirty = false;
                return b;
            }
        }

        internal int AutoFocusSpeed
        {
            get
            {
                // Step is 1 in Normal mode or during the first 2 s of an auto-capture stream, else
                // 5; e.g. Fast mode without auto capture visits -10, -5, 0, 5, 10 and ends on the
                // next Update.
                if (_delayMode == DelayMode.Normal || (AutoCapture && (DateTime.UtcNow - _liveVideoStartTime).TotalSeconds < 2))
                    return FocusSequenceNormalIncrement;
                return FocusSequenceFastIncrement;
            }
        }

        internal void Update()
        {
            if (_state == ProcessingStatus.AcceptingConfigurationUpdates)
            {
                _focusNoise = 0;

                // Downward half: Normal moves linearly from the saved level to 200, e.g. saved 500
                // gives 300*1.0+200 = 500 at -10 and 350 at -5; Fast jumps straight to 200;
                // UnitTesting jumps to 800 and to the end of the sweep.
                if (_sequence < 0)
                {
                    switch (_delayMode)
                    {
                        case DelayMode.Normal:
                            _focusLevel = (int)(Math.Abs(_savedLevel - FocusLowValue) * (-_sequence / (double)FocusSequenceMaximum) + FocusLowValue);
                            break;
                        case DelayMode.Fast:
                            _focusLevel = FocusLowValue;
                            break;
                        case DelayMode.UnitTesting:
                            _focusLevel = FocusHighValue;
                            _sequence = FocusSequenceMaximum;
                            break;
                    }
                }
                else if (_sequence <= FocusSequenceMaximum)
                {
                    switch (_delayMode)
                    {
                        case DelayMode.UnitTesting:
                            _focusLevel = FocusHighValue;
                            break;
                        default:
                            // Upward half: 600 * sequence/10 + 200, so 0 gives 200, 5 gives 500
                            // and 10 gives 800.
                            _focusLevel = (int)(Math.Abs(FocusHighValue - FocusLowValue) * (_sequence / (double)FocusSequenceMaximum) + FocusLowValue);
                            break;
                    }
                }
                else
                {
                    // Past the maximum the sweep ends, and with AutoCapture on the capture button
                    // is pressed.
                    _state = ProcessingStatus.InactiveAndReady;
                    if (AutoCapture)
                        CaptureButton = true;
                }

                _sequence += AutoFocusSpeed;
            }
            else
            {
                if (_focusNoise < FocusNoiseLevel)
                    _focusNoise += FocusNoiseIncrement;
                else
                    _focusNoise = -FocusNoiseLevel;
            }
        }

        internal void TimeOut()
        {
            // A timeout only counts while a sweep is running.
            if (_state == ProcessingStatus.AcceptingConfigurationUpdates)
                _state = ProcessingStatus.ModuleResponseTimeExceed;
        }

        internal void UpdateFirmware(Version fwVersion)
        {
            // Stored on the config only; this instance's FwVersion stays as it was, while a probe
            // built later from the config reports the new version through GetFirmwareVersion.
            _fipConfig.UpdatedFirmwareVersion = fwVersion.ToString();
        }

        internal void SetAutonomous(bool autonomous)
        {
            // Only changes the config flag; the state machine here was built with the value read
            // in the constructor.
            _fipConfig.RunAutonomously = autonomous;
        }

        public override string ToString()
        {
            return base.ToString();
        }

        void SetLiveVideoDirty()
        {
            lock (_syncRoot)
            {
                _liveVideoDirty = true;
            }
        }
    }

}
