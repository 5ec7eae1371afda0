namespace Ralsanex.Fip.Models.Fip
{
    /// <summary>
    /// Marks a micrometric measure.
    /// </summary>
    public interface ICmaxMicrometricMeasure
    {
    }
}
