// Stand-in for the maker's native end-face analysis library (Ralsanex.Fip.SignalProcessing.MPOSensorAnalysis), written from
// the program's callers (StandardFiberDetectionFacade). The native detection of fibers in the sensor images is not part of
// this build: the stand-in keeps what it is given and finds no fiber in it, so its callers report a failed detection.
// The images and the test configuration are kept as objects, so the stand-in does not depend on the program's image classes.
using System;

namespace Ralsanex.Fip.SignalProcessing.MPOSensorAnalysis
{
    public class FiberDetection
    {
        private object _leftImage;
        private object _middleImage;
        private object _rightImage;
        private object _testConfig;

        public void SetLeftImage(object leftImage)
        {
            _leftImage = leftImage;
        }

        public void SetMiddleImage(object middleImage)
        {
            _middleImage = middleImage;
        }

        public void SetRightImage(object rightImage)
        {
            _rightImage = rightImage;
        }

        public void SetTestConfig(object newSetup)
        {
            _testConfig = newSetup;
        }

        /// <summary>
        /// Fibers found in one field: none, the stand-in has no image processing.
        /// </summary>
        public FiberInfo[] GetFiberLines(Field field, int expectedLines, int expectedFibersPerLine)
        {
            return new FiberInfo[0];
        }

        /// <summary>
        /// Offsets between the fields: no fiber was found, so no offset.
        /// </summary>
        public void GetFieldsRegistration(out short leftMiddleDeltaX, out short leftMiddleDeltaY, out short middleRightDeltaX, out short middleRightDeltaY)
        {
            leftMiddleDeltaX = leftMiddleDeltaY = middleRightDeltaX = middleRightDeltaY = 0;
        }

        public FiberInfo[] GetFinalFiberLinesWithoutAssumption()
        {
            return new FiberInfo[0];
        }

        public FiberInfo[] GetFinalFiberLinesAndPolarity(ref NativePolarity detectedPolarity)
        {
            detectedPolarity = NativePolarity.Unknown;
            return new FiberInfo[0];
        }

        /// <summary>
        /// Tells whether two fields were given the same image.
        /// </summary>
        public bool SameFieldDetected(ref bool bLeftMiddleIdentical, ref bool bMiddleRightIdentical, ref bool bLeftRightIdentical)
        {
            bLeftMiddleIdentical = _leftImage != null && ReferenceEquals(_leftImage, _middleImage);
            bMiddleRightIdentical = _middleImage != null && ReferenceEquals(_middleImage, _rightImage);
            bLeftRightIdentical = _leftImage != null && ReferenceEquals(_leftImage, _rightImage);
            return bLeftMiddleIdentical || bMiddleRightIdentical || bLeftRightIdentical;
        }

        /// <summary>
        /// Native analysis of one fiber: the stand-in has none to give.
        /// </summary>
        public dynamic AnalysisNative(bool bSetStartupTestConfig, Field field, int fiberPositionX, int fiberPositionY)
        {
            throw new NotSupportedException("The native end-face analysis is not part of this build.");
        }
    }
}
