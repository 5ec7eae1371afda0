/*
 * Supplies platform-specific analyzers to the shared factory. The constructor rebinds the
 * multi-fiber base types to their WiFi implementations. The overrides build platform pipelines
 * whenever the analysis provider is a PlatformAnalysisProvider, and defer to the base factory
 * otherwise.
 */
using System.Runtime.CompilerServices;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal class AnalyzerFactoryXam : AnalyzerFactory
    {
        public AnalyzerFactoryXam(Ralsanex.Mvvm.IIoc kernel) : base(kernel)
        {
            Kernel.ReBind<MfAnalyzerBase, MfWiFiAnalyzer>();
            Kernel.ReBind<MfFiberDetectionBase, MfWiFiFiberDetection>();
            Kernel.BindToSelf<MfPlatformFiberDetection>();
            Kernel.BindToSelf<MfPlatformAnalyzer>();
        }

        /// <summary>
        /// Left empty because the bindings this factory needs are made in the constructor.
        /// </summary>
        protected override void BindTypes()
        {
        }
        protected override void UnbindTypes()
        {
        }

        protected override CaptureAnalyzePipeline GetSfAnalyzerBase(Ralsanex.Fip.Models.Fip.AnalysisProviderBase analysisProvider)
        {
            // The single-fiber pipeline takes its accessor from the container rather than from the
            // provider.
            var platformProvider = analysisProvider as PlatformAnalysisProvider;
            if (platformProvider != null)
                return new PlatformSfCaptureAnalyzePipeline(Get<WiFiMeasureAndImageAccessor>(), platformProvider.SfAnalysisFacade);

            return base.GetSfAnalyzerBase(analysisProvider);
        }

        protected override MfAnalyzerBase GetMfAnalyzerBase(Ralsanex.Fip.Models.Fip.AnalysisProviderBase analysisProvider)
        {
            var platformProvider = analysisProvider as PlatformAnalysisProvider;

            if (platformProvider != null)
            {
                var accessor = platformProvider.MeasureAndImageAccessor;

                // A provider built without an accessor, such as StandardAnalysisProvider's
                // parameterless constructor, falls back to the container's WiFi accessor.
                if (accessor == null)
                    accessor = Get<WiFiMeasureAndImageAccessor>();

                return new MfPlatformAnalyzer(new MfPlatformFiberDetection(accessor, platformProvider.FiberDetectionFacade), platformProvider.SfAnalysisFacade);
            }

            return base.GetMfAnalyzerBase(analysisProvider);
        }
    }
}
