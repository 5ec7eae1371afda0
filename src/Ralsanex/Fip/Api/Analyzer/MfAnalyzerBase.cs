/*
 * Drives a multi-fiber capture from per-section images to a finished measure. Each call to
 * CaptureOrAnalyze stores one section's image, and only once every section is captured does it run
 * fiber detection through the shared FiberDetection object. It then either analyzes the fibers one
 * by one through the subclass's PerformAnalysis or, when analysis cannot run, stops the measured
 * fibers after inspection with watermarked images. CompleteMeasure writes the status and the built
 * measure back onto the command. The command's MeasureInfo carries the capture state through
 * Detection, Analysis and finally the state chosen from the analysis status.
 */
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Mvvm;
using System;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal abstract class MfAnalyzerBase : AnalyzerBase
    {
        /// <summary>
        /// Detection object shared with subclasses; MfWiFiAnalyzer also reaches its image accessor
        /// through it.
        /// </summary>
        protected readonly MfFiberDetectionBase FiberDetection;

        protected MfAnalyzerBase(MfFiberDetectionBase fiberDetection)
        {
            FiberDetection = fiberDetection;
        }

        /// <summary>
        /// Recorded in the completion parameters only when analysis ends as Passed, Failed or
        /// SoftwareCompleted.
        /// </summary>
        protected abstract string AnalysisSoftwareversion { get; }

        /// <summary>
        /// Analyzes one fiber and returns the running global status, which the caller feeds back in
        /// for the next fiber; Timeout and SoftwareCompleted change how AnalyzeAllFibers continues.
        /// </summary>
        protected abstract MpoResultCompletionStatus PerformAnalysis(CaptureCommandValue commandValue, MpoFiber fiber,
            ITestConfig testConfig, MpoResultCompletionStatus globalStatus);

        public override void CaptureOrAnalyze(CaptureCommandValue commandValue, DrawingImage captureImage)
        {
            int currentIndex = commandValue.Parameters.Index;

            var measureInfo = commandValue.MeasureInfo;

            // A cancelled capture returns before this call stores any image.
            if (measureInfo.CaptureState == CaptureState.Cancelled)
                return;

            // Indexes 0 to 2 are the three MPO sections; a larger index stores nothing and goes
            // straight to the completeness check.
            if (currentIndex <= 2)
            {
                var section = measureInfo.Connector.GetSectionByIndex(currentIndex);
                ICmaxDrawable drawable = null;
                if (captureImage != null)
                    drawable = captureImage.ToDrawable();
                // captureImage may be null, in which case a null drawable is applied to the
                // section.
                commandValue.ApplyValues(section, drawable);
                measureInfo.CaptureState = CaptureState.CaptureCompleted;
                section.CaptureCompleted = true;
            }

            // Completion runs only once every section is captured; earlier calls return after
            // storing their section.
            if (!AllSectionsCaptured(commandValue))
            {
                Log.LogInfo(this, "Not all sections captured, current capture index: " + currentIndex);
                return;
            }

            Log.LogInfo(this, "Starting measure completion");
            var completionParameters = new CompletionParameters()
            {
                InspectionDate = CaptureCommandValue.GetCurrentDateTime(),
            };
            try
            {
                commandValue.MeasureInfo.CaptureState = CaptureState.Detection;
                var canDoMfAnalysis = commandValue.CanDoMfAnalysis();
                // Passed to detection as its watermark flag: true when MF analysis cannot run, or
                // whenever this analyzer is the Wi-Fi one.
                var completeMeasure = !canDoMfAnalysis || this is MfWiFiAnalyzer;
                MpoResultCompletionStatus detectionsStatus;
                using (new BenchMark("whole analysis", BenchMark.TimeUnit.None))
                {
                    // On detection failure the state becomes Failed unless it was cancelled
                    // meanwhile, the connector gets the detection status, and no measure is
                    // completed.
                    if (!FiberDetection.DetectFibers(commandValue, completeMeasure, out detectionsStatus))
                    {
                        if (measureInfo.CaptureState != CaptureState.Cancelled)
                            measureInfo.CaptureState = CaptureState.Failed;
                        measureInfo.Connector.UpdateStatus(detectionsStatus);
                        return;
                    }
                    Log.LogDebug(this, "**** Done FIBERDETECTION");

                    // Completed and CaptureCompleted stand when analysis is skipped, so the
                    // measure is completed with those.
                    var globalStatus = MpoResultCompletionStatus.Completed;
                    var currentCaptureState = CaptureState.CaptureCompleted;
                    if (canDoMfAnalysis)
                    {
                        commandValue.MeasureInfo.CaptureState = CaptureState.Analysis;
                        globalStatus = AnalyzeAllFibers(commandValue, completionParameters);
                        // Passed, Failed and SoftwareCompleted mark the capture Analyzed with date
                        // and software version; Completed records only the analysis date and keeps
                        // CaptureCompleted; Timeout and Cancelled update the connector and return
                        // without completing the measure.
                        switch (globalStatus)
                        {
                            case MpoResultCompletionStatus.Passed:
                            case MpoResultCompletionStatus.Failed:
                            case MpoResultCompletionStatus.SoftwareCompleted:
                                {
                                    completionParameters.AnalysisDate = CaptureCommandValue.GetCurrentDateTime();
                                    completionParameters.AnalysisSoftwareVersion = AnalysisSoftwareversion;
                                    currentCaptureState = CaptureState.Analyzed;
                                    break;
                                }
                            case MpoResultCompletionStatus.Completed:
                                    completionParameters.AnalysisDate = CaptureCommandValue.GetCurrentDateTime();
                                    break;

                            case MpoResultCompletionStatus.Timeout:
                            case MpoResultCompletionStatus.Cancelled:
                                {
                                    measureInfo.Connector.UpdateStatus(globalStatus);
                                    return;
                                }
                        }
                    }
                    else
                    {
                        // Without analysis, every fiber that was measured is stopped after
                        // inspection, and each captured image is replaced by a watermarked copy.
                        foreach (var fiber in commandValue.MeasureInfo.Connector.Fibers)
                        {
                            if (fiber.State != FiberState.NotMeasured)
                                fiber.State = FiberState.StopAfterInspection;
                            if (fiber.ImageCapture != null)
                            {
                                var image = fiber.ImageCapture.ToDrawingImage();
                                fiber.ImageCapture = image.AddWatermark().ToDrawable();
                            }
                        }
                        commandValue.MeasureInfo.Connector.SignalUpdate();
                    }
                    completionParameters.CompleteState = currentCaptureState;
                    completionParameters.CompletionStatus = globalStatus;
                    CompleteMeasure(commandValue, completionParameters);
                }
            }
            catch (Exception exception)
            {
                // Exceptions are logged and not rethrown, so the caller sees a normal return with
                // the capture state left where it was.
                Log.LogException(this, exception);
            }
            finally
            {
                // CompletionStatus is assigned only just before CompleteMeasure, so early returns
                // and exceptions log its initial value.
                Log.LogInfo(this, "Capture complete with status: " +
                    completionParameters.CompletionStatus);
            }
            
        }

        private bool AllSectionsCaptured(CaptureCommandValue commandValue)
        {
            return commandValue.Parameters.ValidateAllSectionsCaptured(commandValue.MeasureInfo);
        }

        protected virtual MpoResultCompletionStatus AnalyzeAllFibers(CaptureCommandValue commandValue,
            CompletionParameters completionParameters)
        {
            var field = commandValue.MeasureInfo.Connector;
            // Only fibers returned by GetFibersToAnalyze are visited; the status starts at Passed
            // and is threaded through each PerformAnalysis call.
            var fibers = field.Fibers.GetFibersToAnalyze();
            var globalStatus = MpoResultCompletionStatus.Passed;
            var testConfig = commandValue.Parameters.TestConfig;
            using (new BenchMark("MFAnalyzerBase.AnalyzeAllFibers"))
            {

                foreach (var fiber in fibers)
                {
                    Log.LogDebug(this, $"**** ANALYSIS fiber {fiber.FiberNumber}");
                    // Cancellation is checked before each fiber, so a cancel takes effect between
                    // fibers.
                    if (commandValue.CheckCancelled())
                        return MpoResultCompletionStatus.Cancelled;

                    // Once a fiber reports SoftwareCompleted, the remaining fibers are not
                    // analyzed and are marked as stopped after inspection.
                    if (globalStatus != MpoResultCompletionStatus.SoftwareCompleted)
                    {
                        field.InAnalysisFiberIndex = fiber.FiberNumber;
                        fiber.State = FiberState.InAnalysis;
                        globalStatus = PerformAnalysis(commandValue, fiber, testConfig, globalStatus);
                        // Timeout still goes through WaitLastFiberAnalysis before returning
                        // Timeout.
                        if (globalStatus == MpoResultCompletionStatus.Timeout)
                        {
                            WaitLastFiberAnalysis(commandValue, globalStatus);
                            return MpoResultCompletionStatus.Timeout;
                        }
                        if (globalStatus == MpoResultCompletionStatus.SoftwareCompleted)
                        {
                            // After SoftwareCompleted only a cancellation ends the loop early;
                            // otherwise it continues, stopping the remaining fibers.
                            var ret = WaitLastFiberAnalysis(commandValue, globalStatus);
                            if (ret == MpoResultCompletionStatus.Cancelled)
                                return MpoResultCompletionStatus.Cancelled;
                            
                        }
                    }
                    else
                        fiber.State = FiberState.StopAfterInspection;
                }
            }
            // The final wait lets a subclass finish a fiber still pending and returns the
            // resulting status.
            return WaitLastFiberAnalysis(commandValue, globalStatus);
        }
        

        protected virtual MpoResultCompletionStatus WaitLastFiberAnalysis(
            CaptureCommandValue commandValue, MpoResultCompletionStatus globalStatus)
        {
            if (commandValue.CheckCancelled())
                return MpoResultCompletionStatus.Cancelled;
            // Clears the in-analysis marker by setting -1 once no fiber is being analyzed.
            commandValue.MeasureInfo.Connector.InAnalysisFiberIndex = -1;
            return globalStatus;
        }

        /// <summary>
        /// Copies section values into the fiber, fills its result from the attached measure,
        /// derives the new global status from that result, the test config and the
        /// stop-on-first-fail flag, then signals the connector.
        /// </summary>
        protected MpoResultCompletionStatus CompleteAnalysis(CaptureCommandValue commandValue,
            MpoFiber fiber, MpoResultCompletionStatus globalStatus)
        {
            commandValue.ApplyValuesFromSection(fiber);
            UpdateFiberResult(fiber);
            var status = fiber.GetCompletionStatusFromFiberResult(globalStatus, commandValue.MeasureInfo.Connector.TestConfig,
                commandValue.StopOnFirstFail);
            commandValue.MeasureInfo.Connector.SignalUpdate();
            return status;
        }

        protected void CompleteMeasure(CaptureCommandValue commandValue,
            CompletionParameters completionParameters)
        {
            var measureInfo = commandValue.MeasureInfo;
            // Status is pushed to the connector before the measure is built, and the capture and
            // measure states are set only afterwards.
            measureInfo.Connector.UpdateStatus(completionParameters.CompletionStatus);
            commandValue.Parameters.Measure = measureInfo.ToMeasure(completionParameters);
            commandValue.MeasureInfo.CaptureState = completionParameters.CompleteState;
            commandValue.MeasureInfo.MeasureState = FipMeasureState.OkPerformed;
        }

        protected void UpdateFiberResult(MpoFiber fiber)
        {
            // The cast needs fiber.CmaxV2Measure to hold a CmaxV2Measure, as PerformAnalysis in
            // the Wi-Fi analyzer sets it.
            var package = (CmaxV2Measure)fiber.CmaxV2Measure;
            package.UpdateFiberResultFromMeasure(fiber);
        }

        protected MpoFiber UpdateFiberFromImage(CaptureCommandValue commandValue,
            DrawingImage image)
        {
            // Always watermarks; UpdateFiber lets the caller choose.
            return UpdateFiber(commandValue, image, true);
        }

        protected MpoFiber UpdateFiber(CaptureCommandValue commandValue, DrawingImage image, bool addWatermark)
        {
            // Works on the connector's currently selected fiber.
            var fiber = commandValue.MeasureInfo.Connector.GetSelectedFiber();
            UpdateFiberInfo(fiber, image, addWatermark);
            return fiber;
        }

        protected void UpdateFiberInfo(MpoFiber fiber, DrawingImage image, bool addWatermark)
        {
            // Builds a measure from the image alone and copies its fiber info onto the fiber,
            // watermarking its capture image first when asked.
            var measure = new CmaxV2Measure(image, false);
            if (addWatermark)
            {
                measure.ApplyWatermarkOnCaptureImage();
            }
            measure.UpdateFiberInfoFromMeasure(fiber);
        }
    }
}
