namespace Ralsanex.Fip.Models.TestParameters
{
    /// <summary>
    /// Test parameters given as XML, bound in the application container.
    /// </summary>
    public interface IXmlTestParameters
    {
    }
}
