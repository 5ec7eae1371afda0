/*
 * Simulates the device side of a command protocol for a camera probe that inspects multi-fiber
 * connectors. SetupCommands maps command names to handlers on the base handler, and each handler
 * reads its parameters from Buffer starting at Offset, moving Offset past what it consumes. The
 * handler then updates the SimulatedFip state and sets a response. Large results are not answered
 * at once: a handler stores them as the return buffer for a later GetSize and GetBuffer, and
 * scripts the status bytes that successive PollAS calls report. Uploads run in the order SetSize,
 * then SetBuffer, then TestConfig, and live video is served by calling PrepareImage before
 * GetImage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Serialization;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
	internal class SimulatedFipWifiAdapter : FipCommandHandler
	{
		const string AnalysisSoftwareVersion = "Simulator";
		/// <summary>
		/// Full-sensor captures are 2560 by 1920 pixels at one byte per pixel, and single-fiber and
		/// multi-fiber captures are squares with sides of 276 and 368.
		/// </summary>
		const int HRES_CAPTURE_WIDTH = 2560;
		const int HRES_CAPTURE_HEIGHT = 1920;
		const int SF_CAPTURE_SIZE = 276;
		const int MF_CAPTURE_SIZE = 368;
		byte _decimationFactor;
		byte _Tip;
		/// <summary>
		/// Set by CaptureSensor from an 'L', 'M' or 'R' byte and read back by GSourceStatus; any
		/// other byte gives -1.
		/// </summary>
		int _captureSensorIndex;
		AnalysisSetup _analysisSetup;
		SimulatedFip _fip;
		/// <summary>
		/// _currentSfFiber cycles through the connector for single-fiber captures, and
		/// _currentMfFiber counts AnalysisFFFS calls since the last fiber-lines build.
		/// </summary>
		int _currentSfFiber;
		int _currentMfFiber;
		int _inputBufferSize;
		byte[] _inputBuffer;
		byte[] _returnBuffer;
		byte[] _liveVideoResponse;
		byte[] _liveVideoImageBytes;
		byte[] _mfImageBytes;
		/// <summary>
		/// Width and height as two big-endian shorts, 2560 then 1920, giving the four bytes 0x0A
		/// 0x00 0x07 0x80 that precede every full-sensor image.
		/// </summary>
		readonly byte[] _getFullSensorResponsePreamble;
		readonly PollAsSequence _pollAsSequence = new PollAsSequence();

		internal SimulatedFipWifiAdapter(SimulationConfig.Fip fipConfig)
		{
			_fip = new SimulatedFip(fipConfig);
			// Shared 4,915,200-byte full-sensor image that GetFullSensor and GSourceImage both
			// draw into before sending it.
			_mfImageBytes = CreateImageBuffer(HRES_CAPTURE_WIDTH * HRES_CAPTURE_HEIGHT);
			var bigEndianBuffer = new BigEndianBuffer();
			bigEndianBuffer.AddShort(HRES_CAPTURE_WIDTH);
			bigEndianBuffer.AddShort(HRES_CAPTURE_HEIGHT);
			_getFullSensorResponsePreamble = bigEndianBuffer.ToArray();
			SetupCommands();
		}

		private void SetupCommands()
		{
			// Commands mapped to null have no handler in this class.
			AddCommands(new Dictionary<string, Action>()
			{
				{ "Analysis", null },
				{ "AnalysisCP", AnalysisCP },
				{ "AnalysisFFFS", AnalysisFFFS },
				{ "AnalysisPng", null },
				{ "AnalysisPngCP", null },
				{ "CaptureSensor", CaptureSensor },
				{ "Connect", null },
				{ "Disconnect", Disconnect },
				{ "FastCon", FastConnect },
				{ "GARCoating", GetARCoating },
				{ "GBatTemp", null },
				{ "Gbundle", null },
				{ "GCt", null },
				{ "Gcurve", null },
				{ "Gdelay", null },
				{ "Gdongle", null },
				{ "GetBattery", null },
				{ "GetBuffer", GetBuffer },
				{ "GetCritical", null },
				{ "GetFibersPos", GetFibersPos },
				{ "GetFiberLinesAndPolarity", GetFiberLinesAndPolarity },
				{ "GetFinalFiberLines", GetFinalFiberLines },
				{ "GetFullSensor", GetFullSensor },
				{ "GetSize", GetSize },
				{ "GImageSize", null },
				{ "GModel", GetModel },
				{ "GmVADC", null },
				{ "GNewBun", GetNewBundle },
				{ "GoLive", null },
				{ "GPacketSize", null },
				{ "Gpmic", null },
				{ "GPolEnable", GPolEnable },
				{ "Gprobetemp", null },
				{ "GPu", null },
				{ "GRAWADC", null },
				{ "GSerial", GetSerial },
				{ "GSourceField", GSourceField },
				{ "GetSourceImage", GSourceImage },
				{ "GSourceStatus", GSourceStatus },
				{ "GXu", null },
				{ "Heartbeat", HeartBeat },
				{ "Image", Image },
				{ "Log", null },
				{ "PollAS", PollAS },
				{ "SARCoating", SetARCoating },
				{ "SCt", SetCameraTerminal },
				{ "Sdelay", null },
				{ "SetBuffer", SetBuffer },
				{ "SetCritical", null },
				{ "SetIP", null },
				{ "SetSize", SetSize },
				{ "Smode", null },
				{ "SPacketSize", null },
				{ "SPolEnable", SPolEnable },
				{ "SPu", SetProcessingUnit },
				{ "SSourceField", SSourceField},
				{ "SStandAlone", SetStandAlone },
				{ "StartStream", StartStream },
				{ "StopStream", StopStream },
				{ "SXu", SetExtensionUnit },
				{ "TestConfig", TestConfig },
				{ "Update", UpdateFirmware },
				{ "GetOptions", GetOptions },
				{ "SetOptions", SetOptions },
			});
		}

		private void GetOptions()
		{
			// BitConverter uses the machine's byte order, unlike the big-endian fiber-position
			// payloads.
			SetResponse(BitConverter.GetBytes(_fip.Options));
		}

		private void SetOptions()
		{
			// Offset moves past the four bytes read so that any later field is read from the right
			// place.
			_fip.Options = BitConverter.ToUInt32(Buffer, Offset);
			Offset += 4;
			SetResponse(Acknowledge);
		}

		private void SetStandAlone()
		{
			// Any nonzero byte enables autonomous mode.
			_fip.SetAutonomous(Buffer[Offset++] != 0);
			SetResponse(Acknowledge);
		}

		private void UpdateFirmware()
		{
			_fip.UpdateFirmware(WiFiFirmwareValidatorBase.MaxFirmwareVersionSupported);
			SetResponse(Acknowledge);
		}

		private void GSourceImage()
		{
			// The source is drawn into the same buffer that GetFullSensor uses, and the reply is
			// the size preamble followed by the pixels.
			GraphicsHelper.DrawSourceInFullSensor(_mfImageBytes, HRES_CAPTURE_WIDTH);
			SetResponse(_getFullSensorResponsePreamble, _mfImageBytes);
		}

		private void GSourceStatus()
		{
			// Reports the status for the sensor chosen by the most recent CaptureSensor.
			SetResponse(new[] { (byte)_fip.Results.GetSourceStatus(_captureSensorIndex) });
		}

		private void SSourceField()
		{
			_fip.SourceField = (ImagePosition)Buffer[Offset++];
			SetResponse(Acknowledge);
		}

		private void GSourceField()
		{
			SetResponse(new[] { (byte)_fip.SourceField });
		}

		private void GPolEnable()
		{
			SetResponse(new[] { (byte)(_fip.PolarityEnabled ? 1 : 0) });
		}

		private void SPolEnable()
		{
			_fip.PolarityEnabled = Buffer[Offset++] != 0;
			SetResponse(Acknowledge);
		}

		void HeartBeat()
		{
		}

		/// <summary>
		/// The request holds X and Y as 16-bit values in machine order, then a field byte. The
		/// field byte goes through the conversion table before the connector looks up the fiber at
		/// that position. If the fiber found is not the next one expected, for example fiber 5 when
		/// the counter is 0, it takes on the inspection result and continuity stored at the
		/// counter's index. The serialized measure becomes the return buffer, the first poll
		/// reports InProgress, and every later poll reports Ready or Error.
		/// </summary>
		private void AnalysisFFFS()
		{
			var X = BitConverter.ToInt16(Buffer, Offset);
			Offset += 2;
			var Y = BitConverter.ToInt16(Buffer, Offset);
			Offset += 2;
			var field = Buffer[Offset++];
			var imagePosition = GetImagePosition((Field)field);
			var fiber = _fip.Results.MpoConnector.GetFiber(imagePosition, X, Y);
			if(fiber.FiberNumber != _currentMfFiber + 1)
			{
				fiber.InspectionResult = _fip.Results.GetInspectionResult(_currentMfFiber);
				fiber.Continuity = _fip.Results.GetContinuity(_currentMfFiber);
			}
			var measure = CreateMeasure(fiber, true);
			_currentMfFiber++;
			SetReturnbuffer(GetBytes(measure));
			var analysisError = measure.AnalysisSetup.Result.AnalysisError != 0;
			_pollAsSequence.Initialize(
				PollAsValue.InProgress,
				analysisError ? PollAsValue.Error : PollAsValue.Ready);
			SetResponse(Acknowledge);
		}

		/// <summary>
		/// Every byte is set to 0x80, which is 128 and sits midway in the byte range.
		/// </summary>
		internal static byte[] CreateImageBuffer(int size)
		{
			var result = new byte[size];
			for (var i = 0; i < result.Length; i++)
			{
				result[i] = 0x80;
			}
			return result;
		}

		/// <summary>
		/// Multi-fiber measures start empty with a side of 368. Single-fiber measures wrap a
		/// freshly rendered 276 by 276 live frame as their captured image. Analysis results are
		/// filled in only once TestConfig has loaded a setup.
		/// </summary>
		private CmaxV2Measure CreateMeasure(FiberInfo fiber, bool multiFiber)
		{
			CmaxV2Measure measure = null;
			int sideLength;
			if (multiFiber)
			{
				measure = new CmaxV2Measure();
				sideLength = MF_CAPTURE_SIZE;
			}
			else
			{

				// 276 × 276 = 76,176 bytes, one per pixel.
				var imageBytes = CreateImageBuffer(276 * 276);
				GraphicsHelper.RefreshSfLiveVideo(SF_CAPTURE_SIZE, imageBytes, _fip);
				measure = new CmaxV2Measure(DrawingServiceBase.Current.GetLiveVideoImage(imageBytes).ToDrawingImage(),
					false);
				sideLength = SF_CAPTURE_SIZE;
			}
			if (_analysisSetup != null)
			{
				measure.AnalysisSetup = (AnalysisSetup)_analysisSetup.Clone();
				AnalysisHelper.FillAnalysisResults(measure, fiber, sideLength);
			}
			return measure;
		}

		private CmaxV2Measure CreateSfMeasure()
		{
			// Round-robin over the connector's fibers: with 12 fibers, calls 1 to 12 use indices 0
			// to 11 and the 13th call goes back to index 0.
			var index = _currentSfFiber++ % _fip.Results.MpoConnector.Fibers.Length;
			var fiber = _fip.Results.MpoConnector.Fibers[index];
			return CreateMeasure(fiber, false);
		}

		private void GetFiberLinesAndPolarity()
		{
			// Same layout as GetFinalFiberLines, plus the polarity and per-fiber continuity bytes.
			// The acknowledgement is set before the autonomous state machine is told that analysis
			// has started.
			SetReturnbuffer(BuildFinalFibersPosBuffer(true));
			_pollAsSequence.Initialize(PollAsValue.FiberPositionsInProgress, PollAsValue.FiberPositionsDone);
			SetResponse(Acknowledge);
			_fip.AutonomousStateMachine.AnalysisStarted();
		}

		private void GetFinalFiberLines()
		{
			SetReturnbuffer(BuildFinalFibersPosBuffer(false));
			_pollAsSequence.Initialize(PollAsValue.FiberPositionsInProgress, PollAsValue.FiberPositionsDone);
			SetResponse(Acknowledge);
			_fip.AutonomousStateMachine.AnalysisStarted();
		}

		/// <summary>
		/// Layout: one zero byte, four big-endian delta shorts and a fiber-count short, then an
		/// optional polarity byte, then for each fiber its number, line, X, Y and field byte, plus
		/// continuity and a zero byte when requested. With 12 fibers this comes to 11 + 12 × 7 = 95
		/// bytes, or 12 + 12 × 9 = 120 bytes with polarity. The counter is reset here so the
		/// AnalysisFFFS calls that follow start again at the first fiber.
		/// </summary>
		private byte[] BuildFinalFibersPosBuffer(bool addPolarityAndContinuity)
		{
			_currentMfFiber = 0;
			var connector = _fip.Results.MpoConnector;
			var bigEndian = new BigEndianBuffer();
			bigEndian.Add(0);
			bigEndian.AddShort(connector.LeftMiddleDeltaX);
			bigEndian.AddShort(connector.LeftMiddleDeltaY);
			bigEndian.AddShort(connector.MiddleRightDeltaX);
			bigEndian.AddShort(connector.MiddleRightDeltaY);
			var fibers = connector.Fibers;
			bigEndian.AddShort((short)fibers.Length);
			if (addPolarityAndContinuity)
			{
				bigEndian.Add((byte)_fip.Results.GetPolarity());
			}
			foreach (var fiber in fibers)
			{
				bigEndian.Add((byte)fiber.FiberNumber);
				bigEndian.Add((byte)fiber.FiberLine);
				bigEndian.AddShort((short)fiber.PositionX);
				bigEndian.AddShort((short)fiber.PositionY);
				bigEndian.Add((byte)GetField(fiber.ImgPosition));
				if (addPolarityAndContinuity)
				{
					// Continuity is indexed from zero, so fiber number 1 reads index 0.
					bigEndian.Add((byte)_fip.Results.GetContinuity(fiber.FiberNumber - 1));
					bigEndian.Add((byte)0);
				}
			}
			return bigEndian.ToArray();
		}

		private void GetFibersPos()
		{
			// The request has three bytes: a sensor letter, the expected line count and the
			// expected fibers per line. A zero in either count falls back to 1 line or 12 fibers
			// per line.
			var sensorIndex = GetSensorIndex(Buffer[Offset++]);
			var expectedLines = Buffer[Offset++];
			var expectedFibersPerLine = Buffer[Offset++];
			if (expectedLines == 0)
			{
				expectedLines = 1;
			}
			if (expectedFibersPerLine == 0)
			{
				expectedFibersPerLine = 12;
			}
			_pollAsSequence.Initialize(PollAsValue.FiberPositionsInProgress, PollAsValue.FiberPositionsDone);
			SetReturnbuffer(BuildFibersPosBuffer(sensorIndex, expectedLines, expectedFibersPerLine));
			SetResponse(Acknowledge);
		}

		private Field GetField(ImagePosition sensorIndex)
		{
			// The table {0, 2, 1} swaps 1 and 2, so it is its own inverse. It converts between the
			// L, M, R order of sensor indices and the Left, Right, Middle order of Field: index 1
			// (M) becomes Field.Middle (2). Values above 2 fall outside the table.
			return (Field)fieldsConversionTable[(byte)sensorIndex];
		}

		private ImagePosition GetImagePosition(Field field)
		{
			return (ImagePosition)fieldsConversionTable[(byte)field];
		}

		private byte[] BuildFibersPosBuffer(int sensorIndex, byte expectedLines, byte expectedFibersPerLine)
		{
			var bigEndian = new BigEndianBuffer();
			var sensorPosition = (ImagePosition)sensorIndex;
			var allFibers = _fip.Results.MpoConnector.Fibers
				.Where(x => x.ImgPosition == sensorPosition).ToArray();
			var mfCols = _fip.Results.MpoConnector.Cols;
			var addToCols = expectedFibersPerLine - mfCols;
			bigEndian.AddShort((short)allFibers.Count());
			foreach (var fiber in allFibers)
			{
				var offset = sensorIndex == 2 ? fiber.FiberLine : fiber.FiberLine - 1;
				// A negative addToCols, where fewer fibers are expected than there are columns,
				// lowers the numbers, and the byte cast wraps any result outside 0 to 255.
				bigEndian.Add((byte)(fiber.FiberNumber + offset * addToCols));
				bigEndian.Add((byte)fiber.FiberLine);
				bigEndian.AddShort((short)fiber.PositionX);
				bigEndian.AddShort((short)fiber.PositionY);
				bigEndian.Add((byte)GetField(fiber.ImgPosition));
			}
			return bigEndian.ToArray();
		}
		private int GetSensorIndex(byte sensorLMR)
		{
			// Case-sensitive: 'L', 'M' and 'R' give 0, 1 and 2, and anything else gives -1.
			return "LMR".IndexOf((char)sensorLMR);
		}
		private void GetFullSensor()
		{
			// Draws only the fibers on the chosen sensor onto the shared image and returns the
			// size preamble followed by 4,915,200 pixel bytes.
			var sensor = GetSensorIndex(Buffer[Offset++]);
			var imgPosition = (ImagePosition)sensor;
			var fibers = _fip.Results.MpoConnector.Fibers.Where(f => f.ImgPosition == imgPosition).ToArray();
			GraphicsHelper.DrawFibersInFullSensor(fibers, _mfImageBytes, HRES_CAPTURE_WIDTH, MF_CAPTURE_SIZE);
			SetResponse(_getFullSensorResponsePreamble, _mfImageBytes);
		}

		private void CaptureSensor()
		{
			_captureSensorIndex = GetSensorIndex(Buffer[Offset++]);
			// No image is produced here; the next polls report HRCaptureInProgress once and then
			// HRCaptureDone.
			_pollAsSequence.Initialize(PollAsValue.HRCaptureInProgress, PollAsValue.HRCaptureDone);
			SetResponse(Acknowledge);
		}

		private void AnalysisCP()
		{
			// Single-fiber analysis of the next fiber in the round-robin. Polls report Idle, then
			// InProgress, then Ready or Error from then on.
			var measure = CreateSfMeasure();
			SetReturnbuffer(GetBytes(measure));
			var analysisError = measure.AnalysisSetup.Result.AnalysisError != 0;
			_pollAsSequence.Initialize(
				PollAsValue.Idle,
				PollAsValue.InProgress,
				analysisError ? PollAsValue.Error : PollAsValue.Ready);
			SetResponse(Acknowledge);
			_fip.AutonomousStateMachine.AnalysisStarted();
		}

		private void SetReturnbuffer(byte[] returnBuffer)
		{
			_returnBuffer = returnBuffer;
		}

		private void TestConfig()
		{
			// The uploaded bytes must already be in place from SetSize and SetBuffer. Only the
			// first analysis setup in the file is kept, and clearing _inputBuffer means the next
			// upload has to start with SetSize again.
			var exportFile = new TestConfigExportFile();
			exportFile.LoadTestConfig(new MemoryStream(_inputBuffer));
			_analysisSetup = exportFile.AnalysisSetupList[0];
			_fip.Results.Refresh();
			_inputBuffer = null;
			SetResponse(Acknowledge);
		}

		private void SetBuffer()
		{
			// Copies the whole declared size from after Offset, so the upload must arrive in a
			// single SetBuffer command, and Offset is left where it was.
			Array.Copy(Buffer, Offset, _inputBuffer, 0, _inputBufferSize);
			SetResponse(Acknowledge);
		}

		private void SetSize()
		{
			// The size is a 32-bit value in machine order. Any earlier buffer is released back to
			// the pool before a new one of this size is taken.
			_inputBufferSize = BitConverter.ToInt32(Buffer, Offset);
			if (_inputBuffer != null)
			{
				ByteArrayFactory.ReleaseArray(_inputBuffer);
			}
			_inputBuffer = ByteArrayFactory.GetArray(_inputBufferSize);
			SetResponse(Acknowledge);
		}

		private void GetSerial()
		{
			SetResponse(_fip.Serial);
		}

		private void GetModel()
		{
			SetResponse(_fip.Model);
		}

		private void GetBuffer()
		{
			// Returns whatever the last analysis, image or fiber-position command stored.
			SetResponse(_returnBuffer);
		}

		private void GetSize()
		{
			// The length is sent as four bytes in machine order.
			SetResponse(BitConverter.GetBytes(_returnBuffer.Length));
		}

		private void PollAS()
		{
			// Each poll moves one step forward until the last value, which then repeats.
			SetResponse(new[] { _pollAsSequence.GetValue() });
		}

		private void Image()
		{
			var measure = CreateSfMeasure();
			// The return buffer holds the bytes of the newly rendered single-fiber image rather
			// than a serialized measure.
			SetReturnbuffer(((DrawingImageBase)measure.CapturedDrawingImage).GetBytes());
			_pollAsSequence.Initialize(PollAsValue.Idle, PollAsValue.InProgress, PollAsValue.Ready);
			SetResponse(Acknowledge);
		}

		private void Disconnect()
		{
			_fip.Connected = false;
			SetResponse(Acknowledge);
		}

		private void GetNewBundle()
		{
			// Refreshes the simulated device first so the bundle reflects its current state.
			_fip.Update();
			var bundle = new List<byte>();
			bundle.AddRange(BitConverter.GetBytes(_fip.FocusLevel));
			bundle.Add(_fip.ProcessingState);
			// When the autonomous state machine reports a button press, the reply is held back for
			// one second and then reports the button as pressed. Otherwise it reports pressed only
			// when the button is set and the power mode is Active.
			if (_fip.AutonomousStateMachine.IsCaptureButtonPress())
			{
				TaskRunner.Current.Sleep(1000);
				bundle.Add(true.ToByte());
			}
			else
			{
				bundle.Add((_fip.CaptureButton && _fip.PowerMode == PowerMode.Active).ToByte());
			}
			// The malfunction flags are sent as four bytes in machine order.
			bundle.AddRange(BitConverter.GetBytes((Int32)_fip.MalfunctionFlags));
			bundle.Add((byte)_fip.Magnification);
			bundle.Add((byte)_fip.ProbeReadiness);
			bundle.Add((byte)_fip.BatteryLevel);
			bundle.Add(_fip.BatteryCharging.ToByte());
			bundle.Add(_fip.BatteryConnected.ToByte());
			bundle.Add((byte)_fip.BatteryTemperature);
			bundle.Add(_fip.Connected.ToByte());
			SetResponse(bundle.ToArray());
		}

		private void StopStream()
		{
			_fip.StreamRunning = false;
			SetResponse(Acknowledge);
		}

		private void StartStream()
		{
			_fip.StreamRunning = true;
			SetResponse(Acknowledge);
		}

		private void GetARCoating()
		{
			SetResponse(new[] { (byte)(_fip.ARCoating ? 1 : 0) });
		}

		private void SetARCoating()
		{
			_fip.ARCoating = Buffer[Offset++] != 0;
			SetResponse(Acknowledge);
		}

		private void SetCameraTerminal()
		{
			// The first byte is read only to move Offset to the autofocus byte.
			var somethingByte = Buffer[Offset++];
			var autoFocusByte = Buffer[Offset++];

			_fip.AutoFocus = autoFocusByte != 0;
			SetResponse(Acknowledge);
		}

		private void SetProcessingUnit()
		{
			// The first byte is skipped in the same way, and only brightness is applied.
			var aaaByte = Buffer[Offset++];
			var brightnessByte = Buffer[Offset++];
			_fip.Brightness = brightnessByte;
			SetResponse(Acknowledge);
		}
		
		private void SetExtensionUnit()
		{
			// Each request is an id byte followed by a value byte, and the Focus case reads a
			// third byte. An unknown id throws before any acknowledgement is set.
			byte extensionUnitId = Buffer[Offset++], 
				extensionUnitValue = Buffer[Offset++];
			switch ((ExtensionUnitProperty)extensionUnitId)
			{
				case ExtensionUnitProperty.PowerMode:
					_fip.PowerMode = (PowerMode)extensionUnitValue;
					break;
				case ExtensionUnitProperty.Focus:
					var light = Buffer[Offset++];
					_fip.SetFocusLevel(extensionUnitValue);
					break;
				case ExtensionUnitProperty.LedState:
					_fip.LedState = (LedState)extensionUnitValue;
					break;
				case ExtensionUnitProperty.Brightness:
					_fip.Brightness = extensionUnitValue;
					break;
				case ExtensionUnitProperty.AutoCenter:
					_fip.AutoCenter = extensionUnitValue != 0;
					break;
				case ExtensionUnitProperty.CladdingSize:
					_fip.CladdingSize = extensionUnitValue;
					break;
				case ExtensionUnitProperty.FiberType:
					_fip.FiberType = (FiberType)extensionUnitValue;
					break;
				case ExtensionUnitProperty.AutoCapture:
					_fip.AutoCapture = extensionUnitValue != 0;
					break;
				case ExtensionUnitProperty.Magnification:
					_fip.Magnification = (Magnification)extensionUnitValue;
					break;
				case ExtensionUnitProperty.CaptureButton:
					_fip.CaptureButton = extensionUnitValue != 0;
					break;
				case ExtensionUnitProperty.MfOverlay:
					_fip.MfOverlay = extensionUnitValue != 0;
					break;
				case ExtensionUnitProperty.Tip:
					_fip.Tip = (Tip)extensionUnitValue;
					// Changing the tip recomputes the simulated results.
					_fip.Results.Refresh();
					break;
				default:
					throw new NotImplementedException(string.Format("command SXu-{0} not implemented", extensionUnitId));
			}
			SetResponse(Acknowledge);
		}

		private void FastConnect()
		{
			// Reads nine request bytes in a fixed order. The reply is the acknowledgement followed
			// by the serial padded to 10 bytes and the model padded to 12. Then come the firmware
			// and hardware versions, each sent as Revision, Build, Minor, Major, and a final flag
			// byte.
			_fip.StreamRunning = Buffer[Offset++] != 0;
			_decimationFactor = Buffer[Offset++];
			_fip.AutoCenter = Buffer[Offset++] != 0;
			_fip.AutoCapture = Buffer[Offset++] != 0;
			_fip.AutoFocus = Buffer[Offset++] != 0;
			_fip.MfOverlay = Buffer[Offset++] != 0;
			_fip.CladdingSize = Buffer[Offset++];
			_fip.FiberType = (FiberType)Buffer[Offset++];
			_Tip = Buffer[Offset++];
			_fip.Connected = true;
			var response = new List<byte>(Acknowledge);
			AddFixedLenString(response, _fip.Serial, 10);
			AddFixedLenString(response, _fip.Model, 12);
			var fw = _fip.FwVersion;
			response.Add((byte)fw.Revision);
			response.Add((byte)fw.Build);
			response.Add((byte)fw.Minor);
			response.Add((byte)fw.Major);
			var hw = _fip.HwVersion;
			response.Add((byte)hw.Revision);
			response.Add((byte)hw.Build);
			response.Add((byte)hw.Minor);
			response.Add((byte)hw.Major);
			response.Add(_fip.ChinaLock.ToByte());
			SetResponse(response.ToArray());
		}

		/// <summary>
		/// Longer strings are cut to len characters and shorter ones are padded with zero bytes.
		/// Each character keeps only its low 8 bits.
		/// </summary>
		private void AddFixedLenString(List<byte> response, string s, int len)
		{
			for (int i = 0; i < len; i++)
			{
				if (i < s.Length)
				{
					response.Add((byte)s[i]);
				}
				else
				{
					response.Add(0);
				}
			}
		}

		internal void PrepareImage()
		{
			// A new frame is rendered only while streaming, so a GetImage without a prepared frame
			// finds no response to copy.
			if (_fip.StreamRunning)
			{
				RefreshLiveVideoImage();
				// The same array is reused for every frame. GetImage clears the reference
				// afterwards, so each prepared frame is handed out once.
				_liveVideoResponse = _liveVideoImageBytes;
			}
		}

		internal int GetImage(byte[] buffer)
		{
			// The caller's buffer must hold at least 276 × 276 = 76,176 bytes.
			var size = _liveVideoResponse.Length;
			Array.Copy(_liveVideoResponse, buffer, size);
			_liveVideoResponse = null;
			return size;
		}

		private static readonly byte[] fieldsConversionTable = new byte[] { 0, 2, 1 };
		private static readonly Resources.Common.ReusableArrayFactory<byte> ByteArrayFactory = new Resources.Common.ReusableArrayFactory<byte>();

		/// <summary>
		/// AddShort writes the high byte first: 2560 becomes 0x0A then 0x00.
		/// </summary>
		private class BigEndianBuffer : List<byte>
		{
			public void AddShort(short value)
			{
				Add((byte)(value >> 8));
				Add((byte)(value & 0xff));
			}
		}

		private void RefreshLiveVideoImage()
		{
			// Allocated on the first frame and reused for every frame after that.
			if(_liveVideoImageBytes == null)
			{
				_liveVideoImageBytes = new byte[SF_CAPTURE_SIZE * SF_CAPTURE_SIZE];
			}
			GraphicsHelper.RefreshLiveVideo(SF_CAPTURE_SIZE, _liveVideoImageBytes, _fip);
		}

		internal byte[] GetBytes(CmaxV2Measure cmaxV2Measure)
		{
			// Serializes the measure as optical data into memory and returns the bytes.
			var fileWriter = FileFactory.CreateWriter(cmaxV2Measure.AsOpticalData());
			using (var ms = new MemoryStream())
			{
				fileWriter.Save(ms);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Field orders Left, Right, Middle, which differs from the L, M, R sensor index order.
		/// </summary>
		private enum Field : byte
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		private enum Polarity
		{
			Unknown = 0,
			A = 1,
			B = 2,
			C = 3
		}

		private enum Continuity
		{
			Unknown = 0,
			Confirmed = 1,
			NoContinuity = 2
		}

		/// <summary>
		/// Scripts what PollAS reports. After Initialize(Idle, InProgress, Ready), successive polls
		/// return 0, 1, 2, 2, 2 and so on until the next Initialize.
		/// </summary>
		private class PollAsSequence
		{
			readonly List<PollAsValue> _values = new List<PollAsValue>();
			int _index;
			int _max;

			public void Initialize(params PollAsValue[] values)
			{
				_values.Clear();
				_values.AddRange(values);
				_index = 0;
				_max = _values.Count - 1;
			}

			public byte GetValue()
			{
				var value = _values[_index];
				if(_index < _max)
				{
					_index++;
				}
				return (byte)value;
			}
		}

		/// <summary>
		/// These values are the status bytes that PollAS sends back.
		/// </summary>
		private enum PollAsValue : byte
		{
			Idle = 0,
			InProgress = 1,
			Ready = 2,
			Error = 3,
			ProcessingError = 4,
			HRCaptureInProgress = 0xa,
			HRCaptureDone = 0xb,
			FiberPositionsInProgress = 0xc,
			FiberPositionsDone = 0xd
		};
	}
}
