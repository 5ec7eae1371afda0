/*
 * Adapts the native FiberDetection to IFiberDetectionFacade by forwarding each call. It adds a
 * polarity and continuity stage built on demand from a source image and the final fiber lines.
 */
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.SignalProcessing;
using Ralsanex.Fip.SignalProcessing.MPOSensorAnalysis;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal class StandardFiberDetectionFacade : IFiberDetectionFacade
    {
        /// <summary>
        /// One FiberDetection instance receives every call, so images set through the Set methods
        /// and later queries reach the same object.
        /// </summary>
        private readonly FiberDetection _fiberDetection;
        /// <summary>
        /// Null until InitializePolarityContinuityAnalysis runs, and GetPolarity and GetContinuity
        /// depend on it.
        /// </summary>
        private PolarityContinuityDetection _polarityContinuityDetection;

        public StandardFiberDetectionFacade(FiberDetection fiberDetection)
        {
            _fiberDetection = fiberDetection;
        }

        public CmaxV2Measure AnalysisNative(bool bSetStartupTestConfig, Field field, int fiberPositionX, int fiberPositionY)
        {
            return _fiberDetection.AnalysisNative(bSetStartupTestConfig, field, fiberPositionX, fiberPositionY);
        }

        public FiberInfo[] GetFiberLines(Field field, int expectedLines, int expectedFibersPerLine)
        {
            return _fiberDetection.GetFiberLines(field, expectedLines, expectedFibersPerLine);
        }

        /// <summary>
        /// Yields the left-to-middle and middle-to-right offsets, which MfPlatformFiberDetection
        /// passes on to UpdateMeasure.
        /// </summary>
        public void GetFieldsRegistration(out short leftMiddleDeltaX, out short leftMiddleDeltaY, out short middleRightDeltaX, out short middleRightDeltaY)
        {
            _fiberDetection.GetFieldsRegistration(out leftMiddleDeltaX, out leftMiddleDeltaY, out middleRightDeltaX, out middleRightDeltaY);
        }

        public FiberInfo[] GetFinalFiberLinesWithoutAssumption()
        {
            return _fiberDetection.GetFinalFiberLinesWithoutAssumption();
        }

        public FiberInfo[] GetFinalFiberLinesAndPolarity(ref NativePolarity detectedPolarity)
        {
            return _fiberDetection.GetFinalFiberLinesAndPolarity(ref detectedPolarity);
        }

        public bool SameFieldDetected(ref bool bLeftMiddleIdentical, ref bool bMiddleRightIdentical, ref bool bLeftRightIdentical)
        {
            return _fiberDetection.SameFieldDetected(ref bLeftMiddleIdentical, ref bMiddleRightIdentical, ref bLeftRightIdentical);
        }

        public void SetLeftImage(DrawingImage leftImage)
        {
            _fiberDetection.SetLeftImage(leftImage);
        }

        public void SetMiddleImage(DrawingImage middleImage)
        {
            _fiberDetection.SetMiddleImage(middleImage);
        }

        public void SetRightImage(DrawingImage rightImage)
        {
            _fiberDetection.SetRightImage(rightImage);
        }

        public void SetTestConfig(AnalysisSetup newSetup)
        {
            _fiberDetection.SetTestConfig(newSetup);
        }

        public void InitializePolarityContinuityAnalysis(DrawingImage sourceImage, FiberInfo[] finalFibers)
        {
            // Each call replaces the previous analysis object, so polarity and continuity reflect
            // the latest source image and fiber list.
            _polarityContinuityDetection = new PolarityContinuityDetection(sourceImage, finalFibers);
        }

        /// <summary>
        /// Must follow InitializePolarityContinuityAnalysis. MfPlatformFiberDetection calls it only
        /// after initializing with a non-null source image.
        /// </summary>
        public Polarity GetPolarity()
        {
            return _polarityContinuityDetection.GetPolarity();
        }

        /// <summary>
        /// Returns the fiber list with continuity, which MfPlatformFiberDetection uses in place of
        /// its final fiber lines.
        /// </summary>
        public FiberInfo[] GetContinuity()
        {
            return _polarityContinuityDetection.GetContinuity();
        }
    }
}
