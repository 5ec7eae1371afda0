using System;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// The analyses asked of a multi-fiber capture (flags, saved with the connector info).
    /// </summary>
    [Flags]
    public enum AnalysisConfiguration
    {
        /// <summary>
        /// Values combine; e.g. 5 asks for polarity and analysis.
        /// </summary>
        Empty = 0,
        Polarity = 1,
        Continuity = 2,
        Analysis = 4
    }
}
