/*
 * Provider that wires in the standard in-process fiber detection and single-fiber analysis.
 */
using Ralsanex.Fip.SignalProcessing.MPOSensorAnalysis;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal class StandardAnalysisProvider : PlatformAnalysisProvider
    {
        public StandardAnalysisProvider()
        {
            // A null accessor makes the factory fall back to the container's WiFi accessor.
            MeasureAndImageAccessor = null;
            // Each invocation creates a fresh detector and facade.
            FiberDetectionFacade = () => new StandardFiberDetectionFacade(new FiberDetection());
            SfAnalysisFacade = new StandardAnalysisFacade();
        }

        public StandardAnalysisProvider(IMeasureAndImageAccessor measureAndImageAccessor)
        {
            MeasureAndImageAccessor = measureAndImageAccessor;
            FiberDetectionFacade = () => new StandardFiberDetectionFacade(new FiberDetection());
            SfAnalysisFacade = new StandardAnalysisFacade();
        }
    }
}
