/*
 * Read-only snapshot of a finished measurement: the state setters throw, MeasureState is always
 * Completed, and CaptureState is fixed at construction from the connector's verdict.
 */
using System;
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Models.Measures
{
	public class SavedMeasureInfo : MeasureInfoBase
	{
		readonly object _opticalData;

		readonly CaptureState _captureState;

		//Needed by serialization
		public SavedMeasureInfo()
			: this(new MeasureConnector(), null)
		{
		}

		/// <summary>
		/// Takes its connector from CopyAndClear on the source and stores no optical data.
		/// </summary>
		public SavedMeasureInfo(IMeasureInfo measureInfo)
			: this(measureInfo.Connector.CopyAndClear(), null)
		{
		}

		public SavedMeasureInfo(MeasureConnector connector, object opticalData)
			: base(connector)
		{
			_opticalData = opticalData;
			// Runs after the base constructor has set Connector, which GetCaptureState reads; the
			// result is never recomputed.
			_captureState = GetCaptureState();
		}

		public override void Dispose()
		{
			base.Dispose();

			// The connector is disposed here, after the base disposal.
			Connector.Dispose();
		}

		public override CaptureState CaptureState
		{
			get => _captureState;
			set => throw new Exception("CaptureState cannot be set on SavedMeasureInfo");
		}

		public override CaptureParameters CaptureParameters
		{
			get => null;
			set => throw new Exception("SavedMeasureInfo cannot have CaptureParameters");
		}

		public override FipMeasureState MeasureState
		{
			get => FipMeasureState.Completed;
			set => throw new Exception("MeasureState cannot be set on SavedMeasureInfo");
		}

		public override object OpticalData => _opticalData;

		private CaptureState GetCaptureState()
		{
			// A verdict gives CompleteWithAnalysis; otherwise the state is Complete.
			if (Connector.CompletionStatus.HaveVerdict())
			{
				return CaptureState.CompleteWithAnalysis;
			}

			return CaptureState.Complete;
		}
	}
}
