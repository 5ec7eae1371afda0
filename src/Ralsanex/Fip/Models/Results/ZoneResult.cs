/*
 * Describes one inspection zone's outcome: its names and size text and, separately for scratches
 * and defects, whether that analysis ran and its per-criterion results.
 */
using Ralsanex.Fip.Device;

namespace Ralsanex.Fip.Models.Results
{
    public class ZoneResult
    {
        public string Name { get; set; }
        public string AbreviatedName { get; set; }
        public string ZoneSizes { get; set; }

        
        public bool IsScratchesAnalysisActive { get; set; }
        public ImperfectionResult[] Scratches { get; set; }
        public bool IsDefectsAnalysisActive { get; set; }
        public ImperfectionResult[] Defects { get; set; }
    }
}
