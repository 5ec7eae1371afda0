namespace Ralsanex.Fip.Api.TestConfigurations
{
    public enum MchMeasurementMode
    {
        Polarity = 0,
        Continuity = 1
    }
}
