/*
 * Groups a measure's per-zone results with a flag that tells whether analysis failed.
 */
using Ralsanex.Fip.Device;

namespace Ralsanex.Fip.Models.Results
{
    public class MeasureResult
    {
        public ZoneResult[] Zones { get; set; }

        public bool AnalysisError { get; set; }
    }
}
