/*
 * Single-fiber pipeline that captures an image from the probe, builds a measure from it and, when
 * a facade is present, analyzes it in process.
 */
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal class PlatformSfCaptureAnalyzePipeline : SfCaptureAnalyzePipeline
    {
        private ISfAnalysisFacade _sfAnalysisFacade;

        public PlatformSfCaptureAnalyzePipeline(WiFiMeasureAndImageAccessor measureAndImageAccessor, ISfAnalysisFacade sfAnalysisFacade)
            : base(measureAndImageAccessor)
        {
            _sfAnalysisFacade = sfAnalysisFacade;
        }

        /// <summary>
        /// Always requests a watermark. When no image was captured, it returns Measure without
        /// creating or analyzing anything.
        /// </summary>
        protected override CmaxV2Measure GetAnalyzedMeasure(ITestConfig testConfig, out bool needToAddWartermark)
        {
            needToAddWartermark = true;
            var measureInfo = _commandValue.MeasureInfo;
            measureInfo.CaptureState = CaptureState.Capturing;

            try
            {
                GetCaptureImageFromProbe();
            }
            finally
            {
                if (CaptureImage == null)
                    measureInfo.CaptureState = CaptureState.CaptureError;
            }

            if (CaptureImage != null)
            {
                CreateMeasureFromCaptureImage(testConfig);

                if (_sfAnalysisFacade != null)
                {
                    measureInfo.CaptureState = CaptureState.Analysing;
                    _sfAnalysisFacade.AnalyzeMeasure(Measure, testConfig);
                }
            }

            return Measure;
        }
    }
}
