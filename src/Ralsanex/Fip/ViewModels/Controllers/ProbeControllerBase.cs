/*
 * Base for probe controllers that tie a connector type to live video, sampling, test parameters
 * and the probe LED. Hardware steps first ask GetValidHandle for the connection's handle. A failed
 * lookup clears the applied-parameters flag, so parameters are sent again once a handle returns.
 * ChangeTest, StartLiveVideo and StopLiveVideo share two flags: ApplyTestParameters sends the
 * analysis and test-config commands once per live-video session, and StopLiveVideo resets that.
 * Derived classes supply Capture(bool) and may call the protected Capture.
 */
using System;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Services;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Controllers
{
	public abstract class ProbeControllerBase : NotifierObject
	{
		protected readonly CommandFactory CommandFactory;
		protected readonly IConnectionService ConnectionService;
		protected readonly IMeasureInfo MeasureInfo;

		/// <summary>
		/// Set by ApplyTestParameters. It is cleared by StopLiveVideo, by a failed handle lookup,
		/// and by ChangeTest on a different test or a forced apply.
		/// </summary>
		private bool _testParametersApplied;
		/// <summary>
		/// Set by StopLiveVideo and cleared by StartLiveVideo, so a start can restart video the
		/// handle still reports as running.
		/// </summary>
		private bool _liveVideoStopping;
		private readonly SampleSubject _sampleSubject;

		public ConnectorType Connector { get; protected set; }

		protected ProbeControllerBase(ConnectorType connector,
			CommandFactory commandFactory,
			IConnectionService connectionService,
			SampleSubject sampleSubject,
			IMeasureInfo measureInfo)
		{
			Connector = connector;
			CommandFactory = commandFactory;
			ConnectionService = connectionService;
			MeasureInfo = measureInfo;
			_sampleSubject = sampleSubject;
		}

		protected FipTest CurrentTest { get; private set; }

		public bool LiveVideoRunning
		{
			get
			{
				FipHandle handle;
				return GetValidHandle(out handle) && handle.LiveVideoRunning;
			}
		}

		public bool SamplingRunning => _sampleSubject.SamplingRunning;

		public virtual void ChangeTest(FipTest currentTest, bool forceApplyParameters)
		{
			// This only clears the flag. For example, reselecting the same test without force
			// keeps it true, while a different test sets it false.
			if (_testParametersApplied)
				_testParametersApplied = CurrentTest == currentTest && !forceApplyParameters;

			// Evaluated before CurrentTest is replaced. It is true only while video runs and one
			// non-null test replaces a different non-null test, the only case that resets auto
			// focus.
			var testChanged = LiveVideoRunning && CurrentTest != null && currentTest != null && CurrentTest != currentTest;
			CurrentTest = currentTest;
			if (CurrentTest == null)
				return;

			// Parameters are sent only if video is running; otherwise StartLiveVideo sends them
			// later.
			ApplyTestParameters(LiveVideoRunning);

			if (!testChanged)
				return;

			FipHandle handle;
			if (!GetValidHandle(out handle))
				return;

			if (handle.Controls.AutoFocus)
				CommandFactory.GetCommand<ResetAutoFocusCommand>().Execute(null);
		}

		public virtual bool StartLiveVideo()
		{
			FipHandle handle;
			if (!GetValidHandle(out handle))
			{
				// With no handle, both video and sampling are stopped, without power-save mode.
				StopLiveVideo(false, true);
				return false;
			}

			// Video already running with no stop pending needs no work.
			if (handle.LiveVideoRunning && !_liveVideoStopping)
				return true;

			Log.LogInfo(this, "StartLiveVideo");

			_sampleSubject.StartLiveVideo();
			_liveVideoStopping = false;

			ApplyTestParameters(true);
			StartSampling();

			// Forcing normal makes the LED green whatever the measure's verdict.
			RefreshLed(true);
			return true;
		}

		public virtual void StopLiveVideo(bool setPowerSave, bool stopSampling)
		{
			_testParametersApplied = false;

			if (stopSampling)
				_sampleSubject.StopSampling();

			// Stops video when it runs, or on the first stop after a start. Repeated stops with
			// video already off skip the call.
			if (LiveVideoRunning || !_liveVideoStopping)
			{
				Log.LogInfo(this, "StopLiveVideo");
				_sampleSubject.StopLiveVideo();
			}

			_liveVideoStopping = true;

			if (setPowerSave)
				SetPowerSaveMode();
		}

		public virtual void StartSampling()
		{
			_sampleSubject.StartSampling();
		}

		public virtual void StopSampling()
		{
			_sampleSubject.StopSampling();
		}

		private void SetPowerSaveMode()
		{
			FipHandle handle;
			// Reads the handle straight from the connection info rather than through
			// GetValidHandle.
			if (!ConnectionService.ConnectionInfo.GetValidHandle(out handle))
				return;

			CmaxApi.Current.Fip.SetPowerSaveMode(handle, true);

			RefreshLed(false);
		}

		public void RefreshLed()
		{
			RefreshLed(false);
		}

		private void RefreshLed(bool forceToNormal)
		{
			// The verdict is taken from the measure only in MpoReady or MpoCompleted. In other
			// states without forceToNormal, the LED is left as it is.
			Verdict? verdict = null;
			switch (MeasureInfo.CaptureState)
			{
				case CaptureState.MpoReady:
				case CaptureState.MpoCompleted:
					verdict = MeasureInfo.Connector.GlobalResult;
					break;
			}

			if (forceToNormal)
				verdict = Verdict.Normal;

			if (!verdict.HasValue)
				return;

			var ledCommand = CommandFactory.GetCommand<SetLedCommand>();
			// Bad maps to red and Incomplete to orange; every other verdict, Normal included,
			// stays green.
			var ledState = FipLedState.Led;
			var ledColor = FipLedColor.Green;

			switch (verdict.Value)
			{
				case Verdict.Bad:
					ledColor = FipLedColor.Red;
					break;
				case Verdict.Incomplete:
					ledColor = FipLedColor.Orange;
					break;
			}

			// The LED command runs off the UI thread, with its value set in the same task before
			// Execute.
			TaskRunner.Current.RunNotOnUiThread(() =>
			{
				ledCommand.ChangeValue(ledState, ledColor);
				ledCommand.Execute(null);
			});
		}

		private void ApplyTestParameters(bool liveVideoRunning)
		{
			FipHandle handle;
			// GetValidHandle is reached only when parameters are not yet applied, and a failed
			// lookup also clears the flag.
			if (_testParametersApplied || !GetValidHandle(out handle) || !liveVideoRunning)
				return;

			if (CurrentTest != null)
			{
				var analysisCommand = CommandFactory.GetCommand<FipAutoAnalysisCommand>();
				analysisCommand.Value = CurrentTest.TestConfigurations.InspectionAnalysis;
				analysisCommand.Execute(null);
			}

			// The config command runs even with no current test, and the flag is set only after
			// it.
			CommandFactory.GetCommand<ChangeTestConfigCommand>().Execute(null);
			_testParametersApplied = true;
		}

		public FipDescriptor Descriptor
		{
			get
			{
				FipHandle handle;
				if (!GetValidHandle(out handle))
					return FipDescriptor.Invalid;

				return handle.Descriptor;
			}
		}

		protected bool GetValidHandle(out FipHandle handle)
		{
			if (!ConnectionService.ConnectionInfo.GetValidHandle(out handle))
			{
				_testParametersApplied = false;
				return false;
			}

			return true;
		}

		protected bool Capture(CaptureParameters captureParameters)
		{
			// The API capture is sent only when a handle is available; true is returned in both
			// cases.
			DoActionOnValidHandle(handle =>
			{
				CmaxApi.Current.Fip.Capture(handle, captureParameters);
			});
			return true;
		}

		protected void DoActionOnValidHandle(Action<FipHandle> action)
		{
			FipHandle handle;
			if (GetValidHandle(out handle))
				action.Invoke(handle);
		}

		public abstract bool Capture(bool fromProbeButton);

		public virtual bool CanCapture(FipSample sample)
		{
			return true;
		}

		public virtual bool ChangeCaptureState()
		{
			return true;
		}
	}
}
