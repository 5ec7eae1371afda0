using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.TestConfiguration;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// What a test configuration inspects: connector, tip, fiber.
    /// </summary>
    public class AnalysisSetupBase
    {
        public ConnectorType ConnectorType { get; set; }

        public ConnectorSubType ConnectorSubType { get; set; }

        public Tip Tip { get; set; }

        public FiberType FiberType { get; set; }

        /// <summary>
        /// Cladding diameter, in micrometers.
        /// </summary>
        public int CladdingSize { get; set; } = 125;

        public virtual object Clone()
        {
            // Shallow: reference members are shared with the copy. AnalysisSetup overrides this to
            // copy its zones and result.
            return MemberwiseClone();
        }
    }
}
