/*
 * Drives one capture or analysis for the connector's selected fiber. CaptureOrAnalyze stores the
 * command value and any image already supplied. When SF analysis is possible it takes an already
 * analyzed measure from the probe; otherwise it captures an image and builds the measure locally.
 * Both paths end with Synchronize and CompleteMeasure, which publish the measure and update the
 * connector and capture state. Each call overwrites the stored command value and image.
 */
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Api.TestConfigurations;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal class SfCaptureAnalyzePipeline : CaptureAnalyzePipeline
    {
        /// <summary>
        /// When set before the capture path runs, this image is used and the probe is not asked for
        /// one.
        /// </summary>
        protected DrawingImage? _captureImage;
        protected CaptureCommandValue _commandValue;

        public SfCaptureAnalyzePipeline(WiFiMeasureAndImageAccessor measureAndImageAccessor) : base(measureAndImageAccessor)
        { }

        public override void CaptureOrAnalyze(CaptureCommandValue commandValue, DrawingImage? captureImage)
        {
            _captureImage = captureImage;
            _commandValue = commandValue;

            if (commandValue.CanDoSfAnalysis())
            {
                Analyze();
            }
            else
            {
                Capture();
            }
        }

        protected virtual void Analyze()
        {
            var fiber = GetSelectedFiber();
            var measureInfo = _commandValue.MeasureInfo;

            fiber.State = FiberState.Analyzing;
            SetInpsectionDate();

            bool needToAddWatermark;
            // Null means the command was cancelled or the probe returned no measure; the method
            // then stops without completing, leaving the fiber in the Analyzing state.
            var analyzedMeasure = GetAnalyzedMeasure(measureInfo.Connector.TestConfig, out needToAddWatermark);
            if (analyzedMeasure == null)
            {
                return;
            }

            SetMeasureFromProbe(analyzedMeasure);
            SetAnalysisDate();
            CreateOverlayImage();

            // The base GetAnalyzedMeasure always reports false, so only an override can cause a
            // watermark here.
            if (needToAddWatermark)
            {
                ApplyWatermarkOnCaptureImage();
            }

            SetFocusValuesOnMeasure(_commandValue.FocusLevel, _commandValue.FocusQuality);
            Synchronize(fiber, _commandValue.AnalysisRequest());
            CompleteMeasure();
        }

        protected virtual CmaxV2Measure? GetAnalyzedMeasure(ITestConfig testConfig, out bool needToAddWartermark)
        {
            CmaxV2Measure? analyzedMeasure = null;
            needToAddWartermark = false;
            var measureInfo = _commandValue.MeasureInfo;

            measureInfo.CaptureState = CaptureState.Analyzing;
            try
            {
                analyzedMeasure = MeasureAndImageAccessor.GetAnalyzedMeasure(_commandValue);
            }
            finally
            {
                // Runs even when the accessor throws, and the exception still propagates
                // afterwards. Cancellation discards any received measure, while a missing measure
                // without cancellation sets AnalysisError.
                if (_commandValue.CheckCancelled())
                {
                    analyzedMeasure = null;
                }
                else if (analyzedMeasure == null)
                {
                    measureInfo.CaptureState = CaptureState.AnalysisError;
                }
            }

            return analyzedMeasure;
        }

        protected virtual void Capture()
        {
            MpoFiber fiber = GetSelectedFiber();
            _commandValue.MeasureInfo.CaptureState = CaptureState.Capturing;
            GetCaptureImageFromProbe();
            // A null image from the accessor sets CaptureError and skips the measure entirely.
            if (CaptureImage == null)
            {
                _commandValue.MeasureInfo.CaptureState = CaptureState.CaptureError;
                return;
            }

            CreateMeasureFromCaptureImage(_commandValue.MeasureInfo.Connector.TestConfig);
            SetInpsectionDate();
            // The capture path always watermarks and builds no overlay image.
            ApplyWatermarkOnCaptureImage();
            SetFocusValuesOnMeasure(_commandValue.FocusLevel, _commandValue.FocusQuality);
            Synchronize(fiber, _commandValue.AnalysisRequest());
            CompleteMeasure();
        }

        protected MpoFiber GetSelectedFiber()
        {
            return _commandValue.MeasureInfo.Connector.GetSelectedFiber();
        }

        protected internal override DrawingImage GetCaptureImageInternal()
        {
            // Fetched lazily and cached for the rest of this call; CaptureOrAnalyze resets it on
            // each call.
            if (_captureImage == null)
            {
                _captureImage = MeasureAndImageAccessor.GetCaptureImage(_commandValue);
            }

            return _captureImage;
        }

        protected virtual void CompleteMeasure()
        {
            var measureInfo = _commandValue.MeasureInfo;

            // The connector status and the published measure both come from the
            // CompletionParameters filled by Synchronize, so this must run after it.
            measureInfo.Connector.UpdateStatus(CompletionParameters.CompletionStatus);
            _commandValue.Parameters.Measure = measureInfo.ToMeasure(CompletionParameters);
            _commandValue.MeasureInfo.CaptureState = CompletionParameters.CompleteState;
            _commandValue.MeasureInfo.MeasureState = FipMeasureState.Dirty;
        }
    }
}
