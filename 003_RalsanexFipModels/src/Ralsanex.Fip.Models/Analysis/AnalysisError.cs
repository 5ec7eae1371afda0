namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// Why an end-face analysis gave no verdict (None when it gave one).
    /// </summary>
    public enum AnalysisError
    {
        None = 0,

        /// <summary>
        /// The analysis found the end-face at a 45 degrees angle.
        /// </summary>
        FortyFiveDegreesAngle,

        /// <summary>
        /// The analysis library failed on the image.
        /// </summary>
        NativeAnalysisFailed
    }
}
