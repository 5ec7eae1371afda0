using System.ComponentModel;
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Models.Measures
{
	/// <summary>
	/// The state of a measure: its connector, capture state and capture parameters.
	/// </summary>
	public interface IMeasureInfo : INotifyPropertyChanged
	{
		/// <summary>
		/// Connector has no setter here, so it changes only through its own methods.
		/// </summary>
		MeasureConnector Connector { get; }

		CaptureState CaptureState { get; set; }

		CaptureParameters CaptureParameters { get; set; }

		/// <summary>
		/// Because of the enum aliases, a New state also reads as NotSet or NoResults.
		/// </summary>
		FipMeasureState MeasureState { get; set; }

		bool TransactionInProgress { get; set; }

		bool HasMeasureToProcess();

		void StartNewMeasure();
	}
}
