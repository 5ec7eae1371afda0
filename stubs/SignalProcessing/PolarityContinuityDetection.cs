// Stand-in for the maker's native end-face analysis library (Ralsanex.Fip.SignalProcessing.MPOSensorAnalysis), written from
// the program's callers (StandardFiberDetectionFacade). The native reading of the source image is not part of this build:
// the fibers keep the continuity they were given and the polarity is unknown.
using System;

namespace Ralsanex.Fip.SignalProcessing.MPOSensorAnalysis
{
    public class PolarityContinuityDetection
    {
        private const string PolarityTypeName = "Ralsanex.Fip.Models.Polarity";

        private readonly object _sourceImage;
        private readonly FiberInfo[] _finalFibers;

        public PolarityContinuityDetection(object sourceImage, FiberInfo[] finalFibers)
        {
            _sourceImage = sourceImage;
            _finalFibers = finalFibers ?? new FiberInfo[0];
        }

        /// <summary>
        /// The polarity found, as the program's polarity type (same member names as <see cref="NativePolarity"/>).
        /// </summary>
        public dynamic GetPolarity()
        {
            var polarityType = typeof(PolarityContinuityDetection).Assembly.GetType(PolarityTypeName, true);
            return Enum.Parse(polarityType, NativePolarity.Unknown.ToString());
        }

        public FiberInfo[] GetContinuity()
        {
            return _finalFibers;
        }
    }
}
