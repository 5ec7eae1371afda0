using Ralsanex.Fip.Models.Measures;

namespace Ralsanex.Fip.Models.Tests
{
    /// <summary>
    /// The measure a test works on before it is saved.
    /// </summary>
    public interface IWorkingMeasure : ICmaxMeasure
    {
    }
}
