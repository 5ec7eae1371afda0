/*
 * Locates fibers on a multi-fiber connector by running an in-process detector over three section
 * images: left, middle and right. Each GetImageAndFiberPos call feeds one section image to the
 * detector. Left and right sections update fiber positions at once, while the middle section
 * triggers FinishDetectFibers. That method checks the fields, gathers the final lines, optionally
 * runs polarity and continuity analysis, and then maps and stores the fibers and records the field
 * registration. The detector is created lazily and kept, so all three sections share its state.
 */
using Ralsanex.Fip.Api.Fip.WiFi.Probe.Analysis;
using Ralsanex.Fip.Api.Fip.WiFi.Tcp;
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.SignalProcessing;
using Ralsanex.Mvvm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Continuity = Ralsanex.Fip.Models.Continuity;
using FInfo = Ralsanex.Fip.SignalProcessing.FiberInfo;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal class MfPlatformFiberDetection : MfFiberDetectionBase
    {
        /// <summary>
        /// Factory for the detector. It is invoked once, on the first GetImageAndFiberPos call, so
        /// each instance keeps one detector across its section calls.
        /// </summary>
        private readonly Func<IFiberDetectionFacade> CreateDetectorFunc;
        public IFiberDetectionFacade Detector { get; private set; }

        public MfPlatformFiberDetection(IMeasureAndImageAccessor measureAndImageAccessor, Func<IFiberDetectionFacade> fiberDetector)
            : base(measureAndImageAccessor)
        {
            CreateDetectorFunc = fiberDetector;
        }

        protected override MpoResultCompletionStatus GetImageAndFiberPos(CaptureCommandValue commandValue, int sectionIndex, bool addWatermark)
        {
            if (Detector == null)
                Detector = CreateDetectorFunc.Invoke();

            ICmaxDrawable img = GetSectionImage(commandValue, sectionIndex);
            // The capture state moves to Analysing before the null check, so it is set even when
            // no image is returned.
            commandValue.MeasureInfo.CaptureState = CaptureState.Analysing;

            if (img == null)
                return MpoResultCompletionStatus.CommunicationError;

            if (commandValue.CheckCancelled())
                return MpoResultCompletionStatus.Cancelled;

            DrawingImage di = img.ToDrawingImage();
            if (di == null)
                return MpoResultCompletionStatus.CommunicationError;

            if (commandValue.CheckCancelled())
                return MpoResultCompletionStatus.Cancelled;

            bool needUpdateFiber = false;
            // Only the middle field leads to the final detection. A field outside the three cases
            // sets no image, but its lines are still read and applied as for left and right.
            Field field = sectionIndex.SectionIndexToField();

            switch (field)
            {
                case Field.Left:
                    Detector.SetLeftImage(di);
                    break;

                case Field.Right:
                    Detector.SetRightImage(di);
                    break;

                case Field.Middle:
                    needUpdateFiber = true;
                    Detector.SetMiddleImage(di);
                    break;
            }

            // updateFibers is true for every field except the middle. Left and right apply their
            // lines at once, while the middle only reads them because FinishDetectFibers rebuilds
            // the full set.
            if (!GetFibersPos(commandValue, field, addWatermark, !needUpdateFiber))
                return MpoResultCompletionStatus.AnalysisFailed;

            if (commandValue.CheckCancelled())
                return MpoResultCompletionStatus.Cancelled;

            if (!needUpdateFiber)
                return MpoResultCompletionStatus.Success;

            return FinishDetectFibers(commandValue, addWatermark);
        }

        /// <summary>
        /// Asks the detector for one field's lines, sized from the fiber arrangement, for example 2
        /// lines of 12 fibers. When updateFibers is false it reports success without inspecting the
        /// result. Otherwise it returns false on an empty result, on any fiber the connector
        /// returns null for, or when validation fails.
        /// </summary>
        private bool GetFibersPos(CaptureCommandValue commandValue, Field field, bool addWatermark, bool updateFibers)
        {
            MeasureConnector connector = commandValue.MeasureInfo.Connector;
            ITestConfig testConfig = connector.TestConfig;

            int nbLines = testConfig.FiberArrangement.GetLinesCount();
            int nbFibers = testConfig.FiberArrangement.GetFibersPerLine();

            FInfo[] fiberLines = Detector.GetFiberLines(field, nbLines, nbFibers);

            if (!updateFibers)
                return true;

            if (fiberLines.Length == 0)
                return false;

            List<MpoFiber> updatedFibers = UpdateFibers(commandValue, fiberLines);

            if (updatedFibers == null)
                return false;

            return connector.Fibers.ValidateFibers(updatedFibers);
        }

        /// <summary>
        /// Converts detector fiber infos into connector fibers, truncating coordinates to int. The
        /// signal-processing continuity is translated into the model's enum, and unknown values
        /// become Undefined. If the connector returns null for any fiber, the whole method returns
        /// null.
        /// </summary>
        private List<MpoFiber> UpdateFibers(CaptureCommandValue commandValue, FInfo[] fiberInfos)
        {
            var fibers = commandValue.MeasureInfo.Connector.Fibers;
            List<MpoFiber> mpoFibers = new List<MpoFiber>();

            foreach (FInfo fiberInfo in fiberInfos)
            {
                Continuity continuity;

                switch (fiberInfo.continuity)
                {
                    case SignalProcessing.Continuity.Undefined:
                        continuity = Continuity.Undefined;
                        break;
                    case SignalProcessing.Continuity.Pass:
                        continuity = Continuity.Pass;
                        break;
                    case SignalProcessing.Continuity.Fail:
                        continuity = Continuity.Fail;
                        break;
                    default:
                        continuity = Continuity.Undefined;
                        break;
                }

                MpoFiber mpoFiber = fibers.UpdateFiberPosition((int)fiberInfo.fiberNumber, (int)fiberInfo.lineNumber, (int)fiberInfo.X, (int)fiberInfo.Y, (int)fiberInfo.field, continuity, null, false);

                if (mpoFiber == null)
                    return null;

                mpoFibers.Add(mpoFiber);
            }

            return mpoFibers;
        }

        /// <summary>
        /// Runs after the middle image is set and combines all three fields. Any exception is
        /// logged and reported as AnalysisFailed.
        /// </summary>
        private MpoResultCompletionStatus FinishDetectFibers(CaptureCommandValue commandValue, bool addWatermark)
        {
            try
            {
                bool sameLUandMU = false;
                bool sameMUandRU = false;
                bool sameLUandRU = false;

                // A true result fails the analysis. The three per-pair flags it fills are not read
                // here.
                if (Detector.SameFieldDetected(ref sameLUandMU, ref sameMUandRU, ref sameLUandRU))
                    return MpoResultCompletionStatus.AnalysisFailed;

                FInfo[] fiberInfos = Detector.GetFinalFiberLinesWithoutAssumption();

                // Detecting fewer fibers than the arrangement's active fibers fails the analysis,
                // while detecting more is accepted.
                if (fiberInfos.Length < commandValue.MeasureInfo.Connector.TestConfig.FiberArrangement.GetActiveFibers().Length)
                    return MpoResultCompletionStatus.AnalysisFailed;

                MeasureConnector connector = commandValue.MeasureInfo.Connector;
                ITestConfig testConfig = connector.TestConfig;

                if (testConfig.ContinuityAnalysis || testConfig.PolarityAnalysis)
                {
                    DrawingImage sourceImage = MeasureAndImageAccessor.GetSourceImage().ToDrawingImage();

                    // Without a source image, polarity and continuity are skipped and the final
                    // lines are used as they are.
                    if (sourceImage != null)
                    {
                        Detector.InitializePolarityContinuityAnalysis(sourceImage, fiberInfos);

                        if (testConfig.PolarityAnalysis)
                            commandValue.MeasureInfo.Connector.UpdatePolarity(Detector.GetPolarity(), testConfig.PolarityExpected, testConfig.IsKeyUp);

                        // The continuity results replace the final lines, so the fibers stored
                        // below carry the continuity values.
                        if (testConfig.ContinuityAnalysis)
                            fiberInfos = Detector.GetContinuity();
                    }
                }

                List<MpoFiber> updatedFibers = UpdateFibers(commandValue, fiberInfos);

                if (updatedFibers != null)
                {
                    // When the detected count differs from the arrangement's total, for example 10
                    // detected for 12 positions, the fibers pass through MapFibers before being
                    // stored.
                    if (fiberInfos.Length != testConfig.FiberArrangement.GetFibersCount())
                        updatedFibers = MapFibers(commandValue, updatedFibers);

                    // Each fiber's image is extracted through the drawing service and watermarked
                    // when addWatermark is set.
                    if (!connector.UpdateFibers(updatedFibers, (fiber, img) => DrawingServiceBase.Current.ExtractFiberImage(fiber, img, addWatermark)))
                        return MpoResultCompletionStatus.AnalysisFailed;

                    short deltaLM_X, deltaLM_Y, deltaMR_X, deltaMR_Y;
                    Detector.GetFieldsRegistration(out deltaLM_X, out deltaLM_Y, out deltaMR_X, out deltaMR_Y);


                    if (commandValue.CheckCancelled())
                        return MpoResultCompletionStatus.Cancelled;

                    UpdateMeasure(commandValue, deltaLM_X, deltaLM_Y, deltaMR_X, deltaMR_Y);

                    int nbLines = testConfig.FiberArrangement.GetLinesCount();
                    int nbFibers = testConfig.FiberArrangement.GetFibersPerLine();
                    int nbExpectedFibers = nbLines * nbFibers;

                    // This is only a debug note: 22 fibers for 2 lines of 12 reports 2 mapped
                    // fibers, and the method still returns Success.
                    if (updatedFibers.Count < nbExpectedFibers)
                        Debug.WriteLine($" {nbExpectedFibers - updatedFibers.Count} fibers were mapped over {nbExpectedFibers} fibers because no end face were detected !");

                    return MpoResultCompletionStatus.Success;
                }

                return MpoResultCompletionStatus.AnalysisFailed;
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
                return MpoResultCompletionStatus.AnalysisFailed;
            }
        }
    }
}
