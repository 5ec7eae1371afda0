/*
 * Abstract base for analyzers that capture or analyze one image per command value.
 */
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models.WiFi;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal abstract class AnalyzerBase
    {
        public abstract void CaptureOrAnalyze(CaptureCommandValue commandValue, DrawingImage captureImage);
    }
}
