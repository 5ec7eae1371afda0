using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// How many imperfections of a size range a zone tolerates (e.g. "no more than 2 defects from 2 to 5 µm").
    /// </summary>
    public class Criterion<T> where T : Imperfection
    {
        public Criterion()
        {
        }

        public Criterion(double minimumSize, double maximumSize, int toleranceCount)
        {
            MinimumSize = minimumSize;
            MaximumSize = maximumSize;
            ToleranceCount = toleranceCount;
        }

        /// <summary>
        /// Smallest size counted, in meters.
        /// </summary>
        public double MinimumSize { get; set; }

        /// <summary>
        /// Size from which an imperfection no longer counts, in meters (infinity for no upper limit).
        /// </summary>
        public double MaximumSize { get; set; } = double.PositiveInfinity;

        /// <summary>
        /// Largest count that passes (int.MaxValue for no limit).
        /// </summary>
        public int ToleranceCount { get; set; } = int.MaxValue;

        /// <summary>
        /// Holds the outcome of the last Evaluate.
        /// </summary>
        public CriterionResult<T> Results { get; set; } = new CriterionResult<T>();

        /// <summary>
        /// Tells whether an imperfection (size in micrometers) falls in this criterion.
        /// </summary>
        public bool Contains(Imperfection imperfection)
        {
            // Sizes come in micrometers and limits are in meters; e.g. 3 µm becomes 3e-6 and falls
            // in [2e-6, 5e-6).
            var size = imperfection.Size * 1e-6;
            return size >= MinimumSize && size < MaximumSize;
        }

        /// <summary>
        /// Keeps the imperfections of this criterion's range and grades their count.
        /// </summary>
        public bool Evaluate(IEnumerable<T> imperfections)
        {
            // Earlier results are cleared, so each call grades only the given imperfections.
            Results.Imperfections.Clear();
            Results.Imperfections.AddRange(imperfections.Where(Contains));
            // No imperfection in range passes unless the tolerance is negative; int.MaxValue
            // always passes.
            Results.Pass = Results.Imperfections.Count <= ToleranceCount;
            return Results.Pass;
        }

        public Criterion<T> Clone()
        {
            // The imperfection list is copied, so the clone's next Evaluate does not change this
            // one's results.
            return new Criterion<T>(MinimumSize, MaximumSize, ToleranceCount)
            {
                Results = new CriterionResult<T> { Pass = Results.Pass, Imperfections = Results.Imperfections.ToList() }
            };
        }
    }

    /// <summary>
    /// The imperfections a criterion counted and its verdict.
    /// </summary>
    public class CriterionResult<T> where T : Imperfection
    {
        public bool Pass { get; set; } = true;

        public List<T> Imperfections { get; set; } = new List<T>();
    }
}
