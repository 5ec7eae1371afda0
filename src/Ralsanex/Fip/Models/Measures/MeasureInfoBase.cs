/*
 * Base for measurement info objects that watch a MeasureConnector and republish its fiber and
 * section selection changes under their own property names. ChangeConnector is the one place where
 * the connector is swapped, so the event subscription always follows the current connector.
 * Subclasses supply the capture state, measure state and optical data.
 */
using System.ComponentModel;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Measures
{
	public abstract class MeasureInfoBase : NotifierObject, IMeasureInfo
	{
		public MeasureConnector Connector { get; private set; }

		public static readonly string PropertyConnector = "Connector";
		public static readonly string PropertyCaptureState = "CaptureState";
		public static readonly string PropertyMeasureState = "MeasureState";
		public static readonly string PropertyCaptureParameters = "CaptureParameters";
		public static readonly string PropertyTestConfig = "TestConfig";
		public static readonly string PropertySelectedFiberIndex = "SelectedFiberIndex";
		public static readonly string PropertySelectedSectionIndex = "SelectedSectionIndex";

		//Needed by serialization
		protected MeasureInfoBase()
		{
			//Do nothing
		}

		protected MeasureInfoBase(MeasureConnector connector)
		{
			// No notifications are raised during construction.
			ChangeConnector(connector, false);
		}

		protected void ChangeConnector(MeasureConnector connector, bool raisePropertiesChanged)
		{
			if (Connector != null)
			{
				// Detaching from the old connector first stops it from raising this object's
				// notifications after the swap.
				Connector.PropertyChanged -= ConnectorOnPropertyChanged;
			}
			Connector = connector;
			if (Connector != null)
			{
				Connector.PropertyChanged += ConnectorOnPropertyChanged;
			}
			// When requested, listeners are told that Connector, TestConfig and SelectedFiberIndex
			// changed.
			if (raisePropertiesChanged)
			{
				OnPropertyChanged(PropertyConnector);
				OnPropertyChanged(PropertyTestConfig);
				OnPropertyChanged(PropertySelectedFiberIndex);
			}
		}

		void ConnectorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == MeasureConnector.PropertySelectedFiberIndex)
			{
				OnPropertyChanged(PropertySelectedFiberIndex);
			}
			else if (e.PropertyName == MeasureConnector.PropertySelectedSectionIndex)
			{
				OnPropertyChanged(PropertySelectedSectionIndex);
			}
		}

		public abstract CaptureState CaptureState { get; set; }

		public abstract CaptureParameters CaptureParameters { get; set; }

		public abstract FipMeasureState MeasureState { get; set; }

		public abstract object OpticalData { get; }

		/// <summary>
		/// By default nothing is pending, and StartNewMeasure does nothing unless it is overridden.
		/// </summary>
		public virtual bool HasMeasureToProcess()
		{
			return false;
		}

		public virtual void StartNewMeasure()
		{
		}


		/// <summary>
		/// While true, no handling of state from MeasurementState should occur.
		/// Necessary when moving MeasureInfo back and forth between OnTestEnded and OnTestStart.
		/// </summary>
		public bool TransactionInProgress { get; set; }
	}
}
