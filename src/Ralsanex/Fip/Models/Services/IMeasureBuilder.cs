namespace Ralsanex.Fip.Models.Services
{
    /// <summary>
    /// Marks the builder of the measures.
    /// </summary>
    public interface IMeasureBuilder
    {
    }
}
