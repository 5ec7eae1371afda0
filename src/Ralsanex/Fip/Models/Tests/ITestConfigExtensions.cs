/*
 * Null-tolerant predicates on a test configuration that say which extra analyses it asks for; a
 * null configuration always gives false.
 */
using Ralsanex.Fip.Extensions;

namespace Ralsanex.Fip.Models.Tests
{
    public static class ITestConfigExtensions
    {
        public static bool HavePolarityOrContinuityAnalysis(this ITestConfig testConfig)
        {
            // Polarity and continuity checks count only for three-capture connectors. An MF config
            // with PolarityAnalysis on but a connector that is not three-capture gives false.
            return testConfig != null && testConfig.Connector.IsThreeCapture() && (testConfig.ContinuityAnalysis || testConfig.PolarityAnalysis);
        }

        public static bool HaveARCoatingAnalysis(this ITestConfig testConfig)
        {
            return testConfig != null && testConfig.ARCoated;
        }
    }
}
