/*
 * Base pipeline for one capture or analysis: it holds the capture image, the current measure and
 * one CompletionParameters object, and a subclass supplies the probe image through
 * GetCaptureImageInternal. A subclass calls the protected steps in order. It first obtains the
 * image and builds a measure from it, or takes a measure from the probe. Then come watermark,
 * overlay, dates and focus, and finally Synchronize, which copies the measure into the fiber and
 * sets the completion state and status. Every step after the first two reads Measure, so Measure
 * must already be set.
 */
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Api.TestConfigurations;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.WiFi;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal abstract class CaptureAnalyzePipeline : AnalyzerBase
    {
        protected readonly WiFiMeasureAndImageAccessor MeasureAndImageAccessor;
        protected DrawingImage CaptureImage { get; private set; }
        protected CmaxV2Measure Measure { get; private set; }
        /// <summary>
        /// Created once per pipeline, so a later run on the same instance overwrites the values
        /// left by the previous one.
        /// </summary>
        protected internal CompletionParameters CompletionParameters { get; private set; }

        protected CaptureAnalyzePipeline(WiFiMeasureAndImageAccessor measureAndImageAccessor)
        {
            MeasureAndImageAccessor = measureAndImageAccessor;
            CompletionParameters = new CompletionParameters();
        }

        protected void GetCaptureImageFromProbe()
        {
            CaptureImage = GetCaptureImageInternal();
        }

        protected void CreateMeasureFromCaptureImage(ITestConfig testConfig)
        {
            var measure = new CmaxV2Measure(CaptureImage, false);
            // The setup is cloned so analysis on this measure cannot change the test config's own
            // setup.
            var analysisSetupClone = testConfig.GetAnalysisSetup().Clone();
            measure.AnalysisSetup = (AnalysisSetup)analysisSetupClone;
            this.Measure = measure;
        }

        protected void SetMeasureFromProbe(CmaxV2Measure measure)
        {
            this.Measure = measure;
        }

        protected void ApplyWatermarkOnCaptureImage()
        {
            Measure.ApplyWatermarkOnCaptureImage();
        }

        protected void CreateOverlayImage()
        {
            MeasureConstructor.CreateResultImage(Measure);
        }

        protected void SetAnalysisDate()
        {
            CompletionParameters.AnalysisDate = CaptureCommandValue.GetCurrentDateTime();
        }

        protected void SetInpsectionDate()
        {
            CompletionParameters.InspectionDate = CaptureCommandValue.GetCurrentDateTime();
        }

        protected void SetFocusValuesOnMeasure(int focusLevel, FocusLikeliness focusQuality)
        {
            Measure.FocusLevel = focusLevel;
            Measure.FocusLikeliness = focusQuality;
        }

        protected void Synchronize(MpoFiber fiber, bool AnalysisRequest)
        {
            CompletionParameters.AnalysisSoftwareVersion = Measure.AnalysisSoftwareVersion;
            fiber.CmaxV2Measure = Measure;
            fiber.FocusLevel = Measure.FocusLevel;
            fiber.FocusQuality = Measure.FocusLikeliness;
            // The lambda reads the Measure property when the image is requested, not now, so it
            // follows whichever measure the pipeline holds at that time.
            fiber.ImageCapture = new CmaxDrawableLambda(() => Measure.CapturedDrawingImage);
            CaptureState fiberCompletionState = CaptureState.Captured;
            // An analysis error wins: the fiber gets an Error result and the state becomes
            // AnalysisError instead of Captured.
            if (Measure.HasAnalysisError())
            {
                fiber.InspectionResult = InspectionResult.Error;
                fiberCompletionState = CaptureState.AnalysisError;
            }
            else
            {
                // Without an analysis error, an inspection error for the given request flag still
                // gives Error; otherwise the FIP result is converted.
                fiber.InspectionResult = Measure.HasInspectionError(AnalysisRequest) ? InspectionResult.Error : Measure.GetFipResult().Convert();
            }
            fiber.MeasureResult = Measure.GetMeasureResult();
            // Only a result with a verdict gets a result image, the Complete state and a status
            // taken from that verdict. Any other result clears the result image and reports Failed
            // with the Captured or AnalysisError state.
            if (fiber.InspectionResult.HasVerdict())
            {
                fiber.ImageResult = new CmaxDrawableLambda(() => Measure.ResultDrawingImage);
                CompletionParameters.CompleteState = CaptureState.Complete;
                CompletionParameters.CompletionStatus = fiber.InspectionResult.ConvertToNullableVerdict().AsCompletionStatus();
            }
            else
            {
                fiber.ImageResult = null;
                CompletionParameters.CompleteState = fiberCompletionState;
                CompletionParameters.CompletionStatus = MpoResultCompletionStatus.Failed;
            }
        }

        protected internal abstract DrawingImage GetCaptureImageInternal();
    }
}
