/*
 * Internal fiber-detection contract that is given left, middle and right images and then queried
 * for fiber lines, field registration offsets, polarity and continuity.
 */
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.SignalProcessing;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal interface IFiberDetectionFacade
    {
        FiberInfo[] GetFiberLines(Field field, int expectedLines, int expectedFibersPerLine);
        /// <summary>
        /// Reports the offsets between adjacent images, left to middle and middle to right, as
        /// shorts through out parameters.
        /// </summary>
        void GetFieldsRegistration(out short leftMiddleDeltaX, out short leftMiddleDeltaY, out short middleRightDeltaX, out short middleRightDeltaY);
        FiberInfo[] GetFinalFiberLinesWithoutAssumption();
        FiberInfo[] GetFinalFiberLinesAndPolarity(ref NativePolarity detectedPolarity);
        /// <summary>
        /// Per-pair results come back through the three ref flags as well as through the bool
        /// result.
        /// </summary>
        bool SameFieldDetected(ref bool bLeftMiddleIdentical, ref bool bMiddleRightIdentical, ref bool bLeftRightIdentical);
        void SetLeftImage(DrawingImage leftImage);
        void SetMiddleImage(DrawingImage middleImage);
        void SetRightImage(DrawingImage rightImage);
        void SetTestConfig(AnalysisSetup newSetup);
        CmaxV2Measure AnalysisNative(bool bSetStartupTestConfig, Field field, int fiberPositionX, int fiberPositionY);

        void InitializePolarityContinuityAnalysis(DrawingImage sourceImage, FiberInfo[] finalFibers);
        Polarity GetPolarity();
        FiberInfo[] GetContinuity();
    }
}
