/*
 * Defines the value objects that carry the arguments and results of commands, all built on
 * CommandValue with its InError flag and virtual Reset. Generic subclasses add a typed Value, and
 * the Ack branch adds IsAck, IsNak and IsTry flags that Reset clears together. Most types are
 * plain holders. LiveVideoCommandValue replaces its image buffer under a lock, and LedCommandValue
 * packs state and color into one byte. CaptureCommandValue binds capture parameters to an
 * IMeasureInfo, decides whether analysis may run and records cancellation or communication errors
 * on that measure.
 */
using System;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserPreferences;

namespace Ralsanex.Fip.Models.WiFi
{
    public class CommandValue
    {
        /// <summary>
        /// Subclasses that override Reset call the base so that this flag is cleared with their
        /// own.
        /// </summary>
        public bool InError { get; set; }

        public virtual void Reset()
        {
            InError = false;
        }
    }

    public class CommandValue<T> : CommandValue
    {
        /// <summary>
        /// Reset leaves Value as it is; only the flags go back to false.
        /// </summary>
        public T Value { get; set; }
    }

    public class AckCommandValue : CommandValue
    {
        public bool IsAck { get; set; }

        public bool IsNak { get; set; }

        public bool IsTry { get; set; }

        public override void Reset()
        {
            base.Reset();

            IsNak = IsTry = IsAck = false;
        }
    }

    public class AckCommandValue<T> : AckCommandValue
    {
        public T Value { get; set; }

        public AckCommandValue()
            : base()
        {
        }

        public AckCommandValue(T value)
        {
            Value = value;
        }
    }

    public class TestConfigCommandValue : CommandValue<byte[]>
    {
        public TestConfigCommandValue(byte[] testConfigBytes)
        {
            Value = testConfigBytes;
        }
    }

    public class LiveVideoCommandValue : CommandValue
    {
        /// <summary>
        /// Both setters write all four image fields under this lock, so concurrent calls to them
        /// cannot interleave their writes; the property getters do not take it.
        /// </summary>
        protected object SyncRoot = new object();

        public byte[] Image { get; private set; }

        public int ImageSize { get; private set; }

        public int ImageOffset { get; private set; }

        public bool Raw { get; private set; }

        /// <summary>
        /// The array is stored, not copied, and ImageSize may be less than its length; the offset
        /// goes to zero because raw data is read from the buffer start.
        /// </summary>
        public virtual void SetRawImage(byte[] imageBytes, int imageSize)
        {
            lock (SyncRoot)
            {
                Image = imageBytes;
                ImageSize = imageSize;
                ImageOffset = 0;
                Raw = true;
            }
        }

        /// <summary>
        /// The data spans imageSize bytes starting at offset within the buffer; Raw false tells a
        /// reader which of the two forms the buffer holds.
        /// </summary>
        public virtual void SetJpegImage(byte[] imageBytes, int imageSize, int offset)
        {
            lock (SyncRoot)
            {
                Image = imageBytes;
                ImageSize = imageSize;
                ImageOffset = offset;
                Raw = false;
            }
        }
    }

    public class SampleCommandValue : CommandValue
    {
        public FipConnectionStatus ProbeStatus { get; private set; }

        public bool CaptureButtonClicked { get; set; }

        public bool AutoFocusInProgress { get; set; }

        public bool AutoFocusTimeout { get; set; }

        public bool Warmingup { get; set; }
        
        public int FocusLevel { get; set; }

        public int Magnification { get; set; }

        public int BatteryLevel { get; set; }

        public bool BatteryCharging { get; set; }

        public bool BatteryConnected { get; set; }

        public int BatteryTemperature { get; set; }

        public int MalfunctionFlags { get; set; }

        public bool AutoFocusManualOverride { get; set; }

        public virtual void SampleUpdated(FipConnectionStatus probeStatus)
        {
            // ProbeStatus has a private setter, so this is the only way it changes.
            ProbeStatus = probeStatus;
        }
    }

    public class LedCommandValue : AckCommandValue<byte>
    {
        /// <summary>
        /// Chains to the byte constructor with the packed value. Both constructors are protected,
        /// so outside code builds instances through FromStateAndColor.
        /// </summary>
        protected LedCommandValue(FipLedState state, FipLedColor color)
            : this(GetLedValue(state, color))
        {
        }

        protected LedCommandValue(byte ledColorAndState)
        {
            Value = ledColorAndState;
        }

        private static byte GetLedValue(byte state, byte color)
        {
            // State sits above the low two bits: state 1 and color 2 give (1 << 2) | 2 = 6. A
            // color above 3 overlaps the state bits, and state bits shifted past bit 7 are lost in
            // the byte cast.
            return (byte)((state << 2) | color);
        }

        public static byte GetLedValue(FipLedState state, FipLedColor color)
        {
            return GetLedValue((byte)state, (byte)color);
        }

        /// <summary>
        /// Returns the base CommandValue type, so a caller needing Value or the Ack flags must
        /// cast.
        /// </summary>
        public static CommandValue FromStateAndColor(FipLedState state, FipLedColor color)
        {
            return new LedCommandValue(state, color);
        }
    }

    public class ConnectCommandValue : CommandValue
    {
        public FipConnectionStatus ConnectionStatus { get; set; }

        public ProbeType ProbeType { get; set; }

        public string Model { get; set; }

        public string SerialNumber { get; set; }

        public Version HardwareVersion { get; set; }

        public Version FirmwareVersion { get; set; }

        public bool IsChinaLock { get; set; }
    }

    public class FirmwareCommandValue : CommandValue<FipFirmwareUpdate>
    {
        public FirmwareCommandValue(FipFirmwareUpdate firmwareUpdate)
        {
            Value = firmwareUpdate;
        }
    }

    /// <summary>
    /// This shouls contain information to trigger a capture. It also supports
    /// multifiber and high REs capture
    /// </summary>
    public class CaptureCommandValue : CommandValue<ICmaxMeasure>
    {
        /// <summary>
        /// Not stored: reads through MeasureInfo, so it reflects any later change to
        /// MeasureInfo.CaptureParameters.
        /// </summary>
        public CaptureParameters Parameters { get { return MeasureInfo.CaptureParameters; } }

        public IMeasureInfo MeasureInfo { get; private set; }

        public FocusLikeliness FocusQuality { get; set; }

        public int FocusLevel { get; set; }

        public Magnification Magnification { get; set; }

        public bool HighResolution { get; set; }

        public bool StopOnFirstFail { get; set; }

        public AnalysisProviderBase AnalysisProvider { get; private set; }

        /// <summary>
        /// Writes parameters into the passed measureInfo, so construction changes the caller's
        /// object. StopOnFirstFail and HighResolution are copied once and do not follow later edits
        /// to parameters.
        /// </summary>
        public CaptureCommandValue(CaptureParameters parameters, IMeasureInfo measureInfo, AnalysisProviderBase analysisProvider)
        {
            MeasureInfo = measureInfo;
            MeasureInfo.CaptureParameters = parameters;
            AnalysisProvider = analysisProvider;
            StopOnFirstFail = parameters.StopOnFirstFail;
            HighResolution = parameters.HighResolution;
        }

        /// <summary>
        /// Records the optics state that the ApplyValues methods copy and marks the measure
        /// InProgress; until it is called those methods copy default values.
        /// </summary>
        public void InitializeCapture(Magnification magnification, int focus, FocusLikeliness focusQuality)
        {
            Magnification = magnification;
            FocusLevel = focus;
            FocusQuality = focusQuality;
            MeasureInfo.MeasureState = FipMeasureState.InProgress;
        }

        /// <summary>
        /// All three checks must pass: a request, focus not OutOfFocus, and X200 magnification. A
        /// requested capture at any other magnification returns false. Virtual, so subclasses can
        /// replace the rule.
        /// </summary>
        public virtual bool CanDoSfAnalysis()
        {
            if (!Parameters.AnalysisRequest) return false;
            if (FocusQuality == FocusLikeliness.OutOfFocus) return false;
            if (Magnification != Magnification.X200) return false;

            return true;
        }

        public bool AnalysisRequest()
        {
            return Parameters.AnalysisRequest;
        }

        /// <summary>
        /// Unlike CanDoSfAnalysis, this looks at the focus of every connector section rather than
        /// the command's own FocusQuality and ignores magnification. One OutOfFocus section blocks
        /// it, and a connector with no sections passes.
        /// </summary>
        public bool CanDoMfAnalysis()
        {
            if (!Parameters.AnalysisRequest) return false;

            foreach (var section in MeasureInfo.Connector.Sections)
                if (section.FocusQuality == FocusLikeliness.OutOfFocus) return false;

            return true;
        }

        public static DateTime GetCurrentDateTime()
        {
            return DateTime.UtcNow;
        }

        public void ApplyValues(MpoFiber fiber)
        {
            fiber.FocusLevel = FocusLevel;
            fiber.FocusQuality = FocusQuality;
            fiber.Magnification = Magnification;
        }

        /// <summary>
        /// Takes focus and magnification from the connector section that holds the fiber, found
        /// from its full-sensor image index, instead of from this command's values.
        /// </summary>
        public void ApplyValuesFromSection(MpoFiber fiber)
        {
            int sectionIndex = fiber.FullSensorImageIndex.SensorIndexToSectionIndex();

            var section = MeasureInfo.Connector.GetSectionByIndex(sectionIndex);

            fiber.FocusLevel = section.FocusLevel;
            fiber.FocusQuality = section.FocusQuality;
            fiber.Magnification = section.Magnification;
        }

        public void ApplyValues(MpoSection section, ICmaxDrawable sectionImage)
        {
            ApplyValues(section);

            section.Image = sectionImage;
        }

        public void ApplyValues(MpoSection section)
        {
            section.FocusLevel = FocusLevel;
            section.FocusQuality = FocusQuality;
            section.Magnification = Magnification;
        }

        /// <summary>
        /// A null Parameters counts as not cancelled. On cancel the connector status, capture state
        /// and measure state are all set, and the measure goes back to New rather than staying
        /// InProgress.
        /// </summary>
        public bool CheckCancelled()
        {
            if (Parameters == null) return false;

            if (Parameters.Cancelled)
            {
                MeasureInfo.Connector.UpdateStatus(MpoResultCompletionStatus.Cancelled);

                MeasureInfo.CaptureState = CaptureState.Cancelled;
                MeasureInfo.MeasureState = FipMeasureState.New;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike CheckCancelled, this leaves MeasureState as it is.
        /// </summary>
        public void SetCommunicationError()
        {
            MeasureInfo.Connector.UpdateStatus(MpoResultCompletionStatus.ConnectionError);

            MeasureInfo.CaptureState = CaptureState.CaptureError;
        }
    }

    public class ImageCommandValue : CommandValue<ICmaxDrawable>
    {
    }

    public class AutonomousCommandValue : AckCommandValue
    {
        public AutonomousParameters Parameters { get; private set; }

        public AutonomousCommandValue(AutonomousParameters parameters)
        {
            Parameters = parameters;
        }
    }

    public class TipCommandValue : AckCommandValue<int>
    {
        public TipCommandValue(Tip tip)
        {
            // Stores the Tip enum as its underlying int value.
            Value = (int)tip;
        }
    }

    public class OptionCommandValue : AckCommandValue<uint>
    {

    }
}
