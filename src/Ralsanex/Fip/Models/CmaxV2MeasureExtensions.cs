// Stand-in for the maker's Kernos measure file model (its FIP measures), written from the program's callers.
using System;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// Helpers on a measure held as <see cref="IDisposable"/> (as a fiber holds it).
    /// </summary>
    public static class CmaxV2MeasureExtensions
    {
        /// <summary>
        /// A deep copy of the measure, null when it is not a <see cref="CmaxV2Measure"/>.
        /// </summary>
        public static IDisposable CloneCmaxV2Measure(this IDisposable measure)
        {
            // A null measure also gives null. Clone returns object, hence the cast back.
            return (measure as CmaxV2Measure)?.Clone() as IDisposable;
        }
    }
}
