using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// A ring of the end-face (core, cladding, adhesive, contact) with the defects and scratches it tolerates.
    /// </summary>
    public class Zone
    {
        public string Name { get; set; }

        /// <summary>
        /// Letter of the zone in IEC 61300-3-35 (A core, B cladding, C adhesive, D contact).
        /// </summary>
        public string AbreviatedName { get; set; }

        /// <summary>
        /// Inner diameter of the ring, in micrometers.
        /// </summary>
        public double InternalDiameter { get; set; }

        /// <summary>
        /// Outer diameter of the ring, in micrometers.
        /// </summary>
        public double ExternalDiameter { get; set; }

        public bool IsVisible { get; set; } = true;

        public bool IsDefectsAnalysisActive { get; set; } = true;

        public bool IsScratchesAnalysisActive { get; set; } = true;

        /// <summary>
        /// Color of the ring on the result image (ARGB).
        /// </summary>
        public uint Color { get; set; }

        public List<Criterion<Defect>> DefectsCriteria { get; set; } = new List<Criterion<Defect>>();

        public List<Criterion<Scratch>> ScratchesCriteria { get; set; } = new List<Criterion<Scratch>>();

        public ZoneAnalysisResult Result { get; set; }

        public string GetZoneName() => Name;

        public string GetAbreviatedZoneName() => AbreviatedName;

        public string GetZoneSize()
        {
            // At most one decimal, in the current culture: 0 and 62.5 give "0 - 62.5 µm", or
            // "62,5" in French.
            return string.Format(CultureInfo.CurrentCulture, "{0:0.#} - {1:0.#} µm", InternalDiameter, ExternalDiameter);
        }

        /// <summary>
        /// Grades the imperfections found in this zone against its criteria.
        /// </summary>
        public bool Evaluate(IEnumerable<Defect> defects, IEnumerable<Scratch> scratches)
        {
            // With no criteria, or with both analyses off, the zone passes.
            var pass = true;
            if (IsDefectsAnalysisActive)
            {
                // Copied once so every criterion sees the same items; an inactive analysis never
                // enumerates its argument.
                var list = defects.ToList();
                foreach (var criterion in DefectsCriteria)
                {
                    // &= keeps evaluating the remaining criteria after a failure.
                    pass &= criterion.Evaluate(list);
                }
            }

            if (IsScratchesAnalysisActive)
            {
                var list = scratches.ToList();
                foreach (var criterion in ScratchesCriteria)
                {
                    pass &= criterion.Evaluate(list);
                }
            }

            // Replaced on every call; AnalysisCompleted is always true here.
            Result = new ZoneAnalysisResult { AnalysisCompleted = true, Pass = pass };
            return pass;
        }

        public Zone Clone()
        {
            var zone = (Zone)MemberwiseClone();
            // The lists and Result are replaced so the clone does not share them with this zone.
            zone.DefectsCriteria = DefectsCriteria.Select(x => x.Clone()).ToList();
            zone.ScratchesCriteria = ScratchesCriteria.Select(x => x.Clone()).ToList();
            zone.Result = Result == null ? null : new ZoneAnalysisResult { AnalysisCompleted = Result.AnalysisCompleted, Pass = Result.Pass };
            return zone;
        }
    }
}
