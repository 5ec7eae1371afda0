/*
 * Simulated analysis provider that acts as its own fiber-detection and SF-analysis facade. Answers
 * come from the configured simulation results instead of from images. An MpoConnector built from
 * those results supplies fiber positions, lines and field registration deltas, and the config
 * supplies polarity and per-fiber continuity. AnalyzeMeasure consumes the simulated fibers in
 * sequence through _currentFiber, so measures must be analysed in fiber order. The image and setup
 * setters do nothing.
 */
using System.Linq;
using Ralsanex.Fip.Api.Analyzer;
using Ralsanex.Fip.Api.Fip.Simulator;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.SignalProcessing;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Api.TestConfigurations;
using FiberInfo = Ralsanex.Fip.SignalProcessing.FiberInfo;

namespace Ralsanex.Fip.Api.Fip.WIN32.Simulator
{
    internal class SimulatedPlatformAnalysis : PlatformAnalysisProvider, IFiberDetectionFacade, ISfAnalysisFacade
    {
        private readonly SimulationConfig.Fip _config;
        private MpoConnector _mpoConnector;
        /// <summary>
        /// Index into _mpoConnector.Fibers for the next AnalyzeMeasure call; the shown code only
        /// ever increments it.
        /// </summary>
        private int _currentFiber = 0;
        private FiberInfo[] _finalFibers;

        public SimulatedPlatformAnalysis(SimulationConfig.Fip fip, IMeasureAndImageAccessor measureAndImageAccessor)
        {
            _config = fip;
            MeasureAndImageAccessor = measureAndImageAccessor;
            // FiberDetectionFacade is assigned a delegate that returns this instance, while
            // SfAnalysisFacade is assigned the instance directly.
            FiberDetectionFacade = () => { return this; };
            SfAnalysisFacade = this;

            _mpoConnector = new MpoConnector(fip.Results);
        }

        public CmaxV2Measure AnalysisNative(bool bSetStartupTestConfig, Field field, int fiberPositionX, int fiberPositionY)
        {
            // Builds a measure around an empty byte image without running any analysis.
            return new CmaxV2Measure(new DrawingImage(new byte[0]), false);
        }

        public void AnalyzeMeasure(CmaxV2Measure measure, ITestConfig testConfig)
        {
            var analysisSetup = testConfig.GetAnalysisSetup();
            measure.AnalysisSetup = (AnalysisSetup)analysisSetup.Clone();

            var width = measure.CapturedDrawingImage.Width;

            // Results come from the simulated fiber at the current index, which then advances. The
            // number of calls must therefore not exceed the number of simulated fibers.
            AnalysisHelper.FillAnalysisResults(measure, _mpoConnector.Fibers[_currentFiber], width);

            _currentFiber++;
        }

        public FiberInfo[] GetFiberLines(Field field, int expectedLines, int expectedFibersPerLine)
        {
            // Keeps only fibers whose image position matches the requested field.
            var imagePosition = field.ToImagePosition();
            // The casts keep only the low bits, so a fiber number of 300 becomes 44 as a byte.
            return _mpoConnector.Fibers.Where(x => x.ImgPosition == imagePosition).Select(xx => new FiberInfo() { fiberNumber = (byte)xx.FiberNumber, lineNumber = (byte)xx.FiberLine, X = (ushort)xx.PositionX, Y = (ushort)xx.PositionY, field = field, continuity = ToNative(xx.Continuity) }).ToArray();
        }

        public void GetFieldsRegistration(out short leftMiddleDeltaX, out short leftMiddleDeltaY, out short middleRightDeltaX, out short middleRightDeltaY)
        {
            leftMiddleDeltaX = _mpoConnector.LeftMiddleDeltaX;
            leftMiddleDeltaY = _mpoConnector.LeftMiddleDeltaY;
            middleRightDeltaX = _mpoConnector.MiddleRightDeltaX;
            middleRightDeltaY = _mpoConnector.MiddleRightDeltaY;
        }

        public FiberInfo[] GetFinalFiberLinesWithoutAssumption()
        {
            // Returns every simulated fiber, each with its field derived from its own image
            // position.
            return _mpoConnector.Fibers.Select(xx => new FiberInfo() { fiberNumber = (byte)xx.FiberNumber, lineNumber = (byte)xx.FiberLine, X = (ushort)xx.PositionX, Y = (ushort)xx.PositionY, field = xx.ImgPosition.ToField(), continuity = ToNative(xx.Continuity) }).ToArray();
        }

        public FiberInfo[] GetFinalFiberLinesAndPolarity(ref NativePolarity detectedPolarity)
        {
            // Polarity is read from the config, not detected.
            detectedPolarity = ToNative(_config.Results.GetPolarity());

            return _mpoConnector.Fibers.Select(xx => new FiberInfo() { fiberNumber = (byte)xx.FiberNumber, lineNumber = (byte)xx.FiberLine, X = (ushort)xx.PositionX, Y = (ushort)xx.PositionY, field = xx.ImgPosition.ToField(), continuity = ToNative(xx.Continuity) }).ToArray();
        }

        public bool SameFieldDetected(ref bool bLeftMiddleIdentical, ref bool bMiddleRightIdentical, ref bool bLeftRightIdentical)
        {
            // Always reports that no two fields are the same, and leaves the ref flags unchanged.
            return false;
        }

        /// <summary>
        /// The images are ignored because the simulated results do not depend on them.
        /// </summary>
        public void SetLeftImage(DrawingImage leftImage)
        {
        }

        public void SetMiddleImage(DrawingImage middleImage)
        {
        }

        public void SetRightImage(DrawingImage rightImage)
        {
        }

        public void SetTestConfig(AnalysisSetup newSetup)
        {
        }


        public void InitializePolarityContinuityAnalysis(DrawingImage sourceImage, FiberInfo[] finalFibers)
        {
            // Keeps a reference to the caller's array and overwrites each entry's continuity in
            // place with the config value at the same index. The caller's array therefore sees the
            // change.
            _finalFibers = finalFibers;
            for (var i = 0; i < _finalFibers.Length; i++)
                _finalFibers[i].continuity = ToNative(_config.Results.GetContinuity(i));
        }

        public Models.Polarity GetPolarity()
        {
            return _config.Results.GetPolarity();
        }

        public FiberInfo[] GetContinuity()
        {
            // Returns the array stored by InitializePolarityContinuityAnalysis, or null if that
            // has not been called.
            return _finalFibers;
        }

        private static SignalProcessing.Continuity ToNative(Models.Continuity continuity)
        {
            switch (continuity)
            {
                case Models.Continuity.Pass:
                    return SignalProcessing.Continuity.Pass;
                case Models.Continuity.Fail:
                    return SignalProcessing.Continuity.Fail;
                default:
                    // Any value other than Pass or Fail maps to Undefined.
                    return SignalProcessing.Continuity.Undefined;
            }
        }

        private static NativePolarity ToNative(Models.Polarity polarity)
        {
            switch (polarity)
            {
                case Models.Polarity.TypeA:
                    return NativePolarity.TypeA;
                case Models.Polarity.TypeB:
                    return NativePolarity.TypeB;
                case Models.Polarity.TypeC:
                    return NativePolarity.TypeC;
                case Models.Polarity.TypeD:
                    return NativePolarity.TypeD;
                default:
                    // Any polarity other than TypeA to TypeD maps to Unknown.
                    return NativePolarity.Unknown;
            }
        }
    }
}
