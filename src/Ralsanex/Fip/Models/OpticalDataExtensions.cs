// Stand-in for the maker's Kernos measure file model (its FIP measures), written from the program's callers.
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Kernos.Optical;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// The FIP measures of a measure file.
    /// </summary>
    public static class OpticalDataExtensions
    {
        /// <summary>
        /// The single-fiber measures of the file.
        /// </summary>
        public static List<CmaxV2Measure> GetAllCmaxV2(this OpticalData data)
        {
            // A null file gives an empty list, never null. The list is always new, so callers may
            // add to it without touching the file.
            return data?.Measures.OfType<CmaxV2Measure>().ToList() ?? new List<CmaxV2Measure>();
        }

        /// <summary>
        /// The verdict of the file: fail when one measure fails, pass when all analysed ones pass, null when none was analysed.
        /// </summary>
        /// <param name="data">The file.</param>
        /// <param name="measure">The measure shown (its verdict when the file holds only it).</param>
        public static bool? GetGlobalPassFail(this OpticalData data, CmaxV2Measure measure)
        {
            var measures = data.GetAllCmaxV2();
            // A null file, or one without FIP measures, falls back to the measure shown on its
            // own. With both missing, the result is null.
            if (measures.Count == 0 && measure != null)
            {
                measures.Add(measure);
            }

            bool? result = null;
            // Example: verdicts true, null, true give true. True then false gives false at once.
            // Null, null gives null.
            foreach (var item in measures)
            {
                var verdict = item.GetFipResult();
                // The first failing measure ends the loop; later measures are not read.
                if (verdict == false)
                {
                    return false;
                }

                if (verdict == true)
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
