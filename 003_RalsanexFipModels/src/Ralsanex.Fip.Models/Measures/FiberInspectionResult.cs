namespace Ralsanex.Fip.Models.Measures
{
    public enum FiberInspectionResult
    {
        NotConfigured = 0,
        Configured = 1
    }
}
