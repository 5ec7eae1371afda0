namespace Ralsanex.Fip.Models
{
    public enum AnalysisSensitivityMode
    {
        Normal = 0,
        High = 1,
        Low = 2
    }
}
