/*
 * States of a fiber during capture and analysis, numbered 0 to 10.
 */
namespace Ralsanex.Fip.Models.Fip
{
    public enum FiberState
    {
        None = 0,
        Detected = 1,
        Capturing = 2,
        InAnalysis = 3,
        Analyzed = 4,
        NotAnalyzed = 5,
        StopAfterInspection = 6,
        Final = 7,
        Idle = 8,
        Selected = 9,
        Canceled = 10,
        /// <summary>
        /// Uninitialized, Free and NotMeasured all equal None (0), the default value of a field of
        /// this type.
        /// </summary>
        Uninitialized = None,
        Free = None,
        NotMeasured = None,
        InProgress = Capturing,
        Analyzing = InAnalysis,
        Analysed = Analyzed,
        Complete = Analyzed
    }
}
