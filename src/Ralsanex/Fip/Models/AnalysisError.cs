namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// Why the end-face analysis of a capture gave no result (None: it gave one).
    /// </summary>
    public enum AnalysisError
    {
        /// <summary>
        /// Any value but None makes Evaluate fail without grading.
        /// </summary>
        None = 0,
        NativeAnalysisFailed = 1,
        FortyFiveDegreesAngle = 2
    }
}
