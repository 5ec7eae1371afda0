// Stand-in for the maker's native end-face analysis library (Ralsanex.Fip.SignalProcessing), written from the program's
// callers (StandardAnalysisFacade). The native single-fiber analysis is not part of this build: it refuses the measure, and
// the caller records a failed native analysis. The probe simulator grades its fibers itself (SimulatedPlatformAnalysis).
using System;

namespace Ralsanex.Fip.SignalProcessing
{
    public static class Analyze
    {
        public static void Execute<TMeasure>(ref TMeasure measure) where TMeasure : class
        {
            if (measure == null)
            {
                throw new ArgumentNullException(nameof(measure));
            }
            throw new NotSupportedException("The native end-face analysis is not part of this build.");
        }
    }
}
