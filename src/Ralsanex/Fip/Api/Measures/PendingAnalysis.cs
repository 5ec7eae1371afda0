/*
 * Work item for the analysis queue: its position, the capture parameters to analyze with, and the
 * measure receiving the result.
 */
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;

namespace Ralsanex.Fip.Api.Measures
{
    class PendingAnalysis
    {
        public int Index { get; set; }
        public CaptureParameters CaptureParameters { get; set; }
        public ICmaxMeasure ResultMeasure { get; set; }
    }
}
