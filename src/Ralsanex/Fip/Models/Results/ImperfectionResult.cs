/*
 * Holds one imperfection criterion's outcome: criterion and threshold text, counted items, and
 * whether it passed.
 */
using Ralsanex.Fip.Device;

namespace Ralsanex.Fip.Models.Results
{
	public class ImperfectionResult
	{
        public string Criterion { get; set; }

        public string Threshold { get; set; }

        public int Count { get; set; }

        public bool Pass { get; set; }
    }
}
