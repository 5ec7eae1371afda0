/*
 * Runs the capture of one connector section, chosen by parameter index 0, 1 or 2, and hands
 * successful captures to the analyzer factory. Update sends the section's capture command, clears
 * the section's previous result, polls the sensor status until it completes or errors, checks the
 * source status when the test configuration needs polarity or continuity analysis, and only then
 * analyzes. BackgroundTransfer later downloads completed section images, one per call, through the
 * image accessor.
 */
using System;
using System.Threading;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Api.Fip.WiFi.Probe.Analysis;
using Ralsanex.Fip.WiFi.Tcp;
using Ralsanex.Fip.Api.Analyzer;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Api.Fip.WiFi.Tcp;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class MpoCaptureProcessAction
    {
	    private readonly ActionFactory _actionFactory;
		private readonly AnalyzerFactory _analyzerFactory;
		private readonly WiFiMeasureAndImageAccessor measureAndImageAccessor;

	    public MpoCaptureProcessAction(ActionFactory actionFactory, AnalyzerFactory analyzerFactory, WiFiMeasureAndImageAccessor measureAndImageAccessor)
	    {
		    _actionFactory = actionFactory;
		    _analyzerFactory = analyzerFactory;
		    this.measureAndImageAccessor = measureAndImageAccessor;
	    }

	    public bool Update(CaptureCommandValue commandValue)
			{
				IMeasureInfo measureInfo = commandValue.MeasureInfo;
				int sectionIndex = commandValue.Parameters.Index;

				TcpActionAck captureAction;
				switch (sectionIndex)
				{
					case 0:
						captureAction = _actionFactory.Get<CaptureLeftAction>();
						break;
					case 1:
						captureAction = _actionFactory.Get<CaptureMiddleAction>();
						break;
					case 2:
						captureAction = _actionFactory.Get<CaptureRightAction>();
						break;
					default:
						// Any index outside 0 to 2 throws before anything is sent.
						throw new ArgumentOutOfRangeException();
				}

				captureAction.Reset();
				captureAction.Process();

				// An unacknowledged or failed capture command marks the measure as not captured
				// and returns false.
				if (!captureAction.IsAck || captureAction.InError)
				{
					measureInfo.CaptureState = CaptureState.NotCaptured;
					return false;
				}

				var section = measureInfo.Connector.Sections[sectionIndex];
				// Clearing these lets BackgroundTransfer fetch the new image once the section is
				// marked complete again.
				section.CaptureCompleted = false;
				section.Image = null;
			
				// give it time to clean previous results
				Thread.Sleep(800);

				var captureSensorStatusAction = _actionFactory.Get<GetCaptureSensorStatusAction>();
				captureSensorStatusAction.Reset();
				// Polls every 200 ms; the status action goes into error after its poll limit,
				// which ends this loop.
				while (true)
				{
					captureSensorStatusAction.Process();
					if (captureSensorStatusAction.Completed || captureSensorStatusAction.InError)
					{
						break;
					}
					SocketProviderBase.Current.Sleep(200);
				}
				if (captureSensorStatusAction.InProgress || captureSensorStatusAction.InError)
				{
					measureInfo.CaptureState = CaptureState.NotCaptured;
					return false;
				}

				if (commandValue.Parameters.TestConfig.HavePolarityOrContinuityAnalysis())
				{
					var getSourceStatusAction = _actionFactory.Get<GetSourceStatusAction>();
					getSourceStatusAction.Process();
					var ss = getSourceStatusAction.SourceStatus;
					// A source problem is recorded as the capture state and returns true without
					// running the analyzer.
					if (ss != SourceStatus.NoError)
					{
						measureInfo.CaptureState = ss.ToCaptureState();
						return true;
					}
				}
				

				_analyzerFactory.CaptureOrAnalyze(commandValue);

				return true;
			}

	    public void BackgroundTransfer(IMeasureInfo measureInfo)
	    {
		    foreach (var section in measureInfo.Connector.Sections)
		    {
			    if(section.Index == 2)
				{
					// do not download image for right section which is not shown
					continue;
				}
				// Downloads at most one image per call, for the first eligible section in order.
				if (section.CaptureCompleted && section.Image == null)
			    {
				    section.Image = measureAndImageAccessor.GetMpoImage(section.Index);
					return;
			    }
		    }
	    }
    }
}
