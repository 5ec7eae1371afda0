/*
 * Analysis sensitivity choices; Normal is the default value, 0.
 */
namespace Ralsanex.Fip.Models
{
    public enum AnalysisSensitivityMode
    {
        Normal = 0,
        Enhanced = 1
    }
}
