/*
 * Holds the measurement and capture state for one inspection and drives its MeasureConnector. Each
 * property setter goes through ChangeProperty. ChangeTestConfig flushes fiber results only while
 * the measure is New. HasMeasureToProcess is true only for UpDown connectors that are not in
 * Refresh. StartNewMeasure resets both states and the connector.
 */
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

// ReSharper disable CheckNamespace
namespace Ralsanex.Fip.Models.Measures
{
    public class FipMeasureInfo : MeasureInfoBase
    {
        private FipMeasureState _measureState;
        private CaptureState _captureState;
        private CaptureParameters _captureParameters;

        public FipMeasureInfo()
            : base(new MeasureConnector())
        {
        }

        public override CaptureState CaptureState
        {
            get { return _captureState; }
            set { ChangeProperty(PropertyCaptureState, value, ref _captureState); }
        }

        public override CaptureParameters CaptureParameters
        {
            get { return _captureParameters; }
            set { ChangeProperty(PropertyCaptureParameters, value, ref _captureParameters); }
        }

        public override FipMeasureState MeasureState
        {
            get { return _measureState; }
            set { ChangeProperty(PropertyMeasureState, value, ref _measureState); }
        }

        public override object OpticalData => null;

        public void ChangeTestConfig(ITestConfig testConfig)
        {
            // A measure in any state other than New keeps its fiber results across a configuration
            // change.
            bool flushFiberResult = MeasureState == FipMeasureState.New;
            Connector.ChangeTestConfig(testConfig, flushFiberResult);
            OnPropertyChanged(PropertyTestConfig);
        }

        public void Copy(FipMeasureInfo measureInfoSource)
        {
            CaptureState = measureInfoSource.CaptureState;
            MeasureState = measureInfoSource.MeasureState;
            CaptureParameters = measureInfoSource.CaptureParameters;
            // The state values are copied first, and the connector is taken over afterwards.
            ChangeConnector(measureInfoSource.Connector, false);
        }

        public override bool HasMeasureToProcess()
        {
            // Only UpDown connectors report pending work, and only while the state is not Refresh.
            if (Connector.TestConfig.Connector != ConnectorType.UpDown)
            {
                return false;
            }

            return MeasureState != FipMeasureState.Refresh;
        }

        public override void StartNewMeasure()
        {
            base.StartNewMeasure();
            CaptureState = CaptureState.None;
            MeasureState = FipMeasureState.New;
            // Reset rebuilds the fibers and sections from the current configuration and clears the
            // completion status.
            Connector.Reset();
        }
    }
}
