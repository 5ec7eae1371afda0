/*
 * Drives capture for the Mf3Steps connector. A ConnectorObserver built with the three-capture
 * validator watches the measure. When the connector's completion status turns to
 * MpoResultFailedIrresponsive, the controller disconnects with an error message and returns to
 * live video mode. Capture builds CaptureParameters from the selected section and the user's
 * stop-on-first-fail and high-resolution preferences. It starts a new measure when every section
 * is already captured, hands the parameters to the base capture, and reports their
 * CapturesCompleted flag.
 */
using System;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.Services;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;

namespace Ralsanex.Fip.ViewModels.Controllers
{
	public class MfThreeStepsProbeController : ProbeControllerBase
	{
		private readonly ConnectorObserver _connectorObserver;
		private readonly UserPreferencesModel _userPreferencesModel;

		public MfThreeStepsProbeController(CommandFactory commandFactory,
			IConnectionService connectionService,
			SampleSubject sampleSubject,
			IMeasureInfo measureInfo,
			UserPreferencesModel userPreferencesModel)
			: base(ConnectorType.Mf3Steps, commandFactory, connectionService, sampleSubject, measureInfo)
		{
			_connectorObserver = new ConnectorObserver(measureInfo, ConnectorObserver.ThreeCaptureValidator);
			_userPreferencesModel = userPreferencesModel;
			// Subscribing here means status changes are handled from construction on; the handler
			// ignores every property name except the completion status.
			_connectorObserver.PropertyChanged += ConnectorObserverOnPropertyChanged;
		}

		private void ConnectorObserverOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == MeasureConnector.PropertyCompletionStatus)
				UpdateCompletionStatus();
		}

		private void UpdateCompletionStatus()
		{
			// Only an unresponsive probe causes action. Every other listed status returns
			// unchanged, and a value outside the listed members throws
			// ArgumentOutOfRangeException.
			switch (_connectorObserver.Connector.CompletionStatus)
			{
				case MpoResultCompletionStatus.MpoResultFailedIrresponsive:
					// The disconnect runs before the switch to live video mode.
					ConnectionService.Disconnect(DisconnectReason.Irresponsive, UserMessageType.Error);
					ConnectionService.GoToLiveVideoMode();
					return;
				case MpoResultCompletionStatus.MpoResultPending:
				case MpoResultCompletionStatus.MpoResultReady:
				case MpoResultCompletionStatus.MpoResultPartiallyFailed:
				case MpoResultCompletionStatus.MpoResultError:
				case MpoResultCompletionStatus.MpoResultFinished:
				case MpoResultCompletionStatus.MpoResultFailedRetriable:
				case MpoResultCompletionStatus.MpoResultMeasurementIncoherence:
					return;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public override bool Capture(bool fromProbeButton)
		{
			var captureParameters = new CaptureParameters(
				_connectorObserver.Connector.SelectedSectionIndex,
				_userPreferencesModel.StopOnFirstFail,
				_userPreferencesModel.HighResolution);

			// This is checked before capturing, so a measure whose sections are all captured is
			// replaced by a fresh one. Otherwise the new capture adds to the current measure.
			if (captureParameters.ValidateAllSectionsCaptured(MeasureInfo))
				MeasureInfo.StartNewMeasure();

			if (!Capture(captureParameters))
				return false;

			// The caller gets whether the captures are complete, read from the parameters after
			// the capture call, not the capture call's own result.
			return captureParameters.CapturesCompleted;
		}
	}
}
