namespace Ralsanex.Fip.Models.Measures
{
    /// <summary>
    /// Marks a multi-fiber (MPO) measure.
    /// </summary>
    public interface ICmaxMpoMeasure
    {
    }
}
