namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// Verdict of one zone.
    /// </summary>
    public class ZoneAnalysisResult
    {
        /// <summary>
        /// Zone.Evaluate always sets this true along with Pass.
        /// </summary>
        public bool AnalysisCompleted { get; set; }

        public bool Pass { get; set; }
    }
}
