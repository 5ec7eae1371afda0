/*
 * Holds the analysis result of each fiber of a multi-fiber measure and of each of its zones.
 * GetResult merges them into a nullable verdict. An analysis error gives false, a fiber with no
 * completed zone gives null, and otherwise the fiber's own Pass and the Pass of every completed
 * zone must all hold. Each zone carries its diameters, what it analyses and its defect and scratch
 * criteria.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.TestConfiguration;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// Analysis result of one fiber of a multi-fiber measure.
    /// </summary>
    public class FiberAnalysisResult
    {
        public AnalysisError AnalysisError { get; set; }

        public Point FiberCenter { get; set; }

        public double MicrometerPerPixel { get; set; }

        public bool Pass { get; set; }

        public List<FiberZoneAnalysisResult> FiberZoneAnalysisResults { get; set; } = new List<FiberZoneAnalysisResult>();

        /// <summary>
        /// The verdict: null when no zone was analysed.
        /// </summary>
        public bool? GetResult()
        {
            // An error gives false before any zone is looked at, even when Pass is true.
            if (AnalysisError != default(AnalysisError))
            {
                return false;
            }

            // Zones not completed are left out, so their Pass values never change the verdict. For
            // example, completed zones [true, false] with Pass true give false.
            var analysed = FiberZoneAnalysisResults.Where(x => x.AnalysisCompleted).ToList();
            if (analysed.Count == 0)
            {
                // Null means not analysed, kept apart from a failed fiber.
                return null;
            }

            return Pass && analysed.All(x => x.Pass);
        }
    }

    /// <summary>
    /// Analysis result of one zone of one fiber of a multi-fiber measure.
    /// </summary>
    public class FiberZoneAnalysisResult
    {
        public string Name { get; set; }

        public double InternalDiameter { get; set; }

        public double ExternalDiameter { get; set; }

        public bool IsVisible { get; set; }

        public bool IsDefectsAnalysisActive { get; set; }

        public bool IsScratchesAnalysisActive { get; set; }

        /// <summary>
        /// Only zones with this set are counted by GetResult.
        /// </summary>
        public bool AnalysisCompleted { get; set; }

        public bool Pass { get; set; }

        public List<Criterion<Defect>> Defects { get; set; } = new List<Criterion<Defect>>();

        public List<Criterion<Scratch>> Scratches { get; set; } = new List<Criterion<Scratch>>();
    }
}
