namespace Ralsanex.Fip.Models.TestParameters
{
    /// <summary>
    /// Test parameters given as XML. The application reads none yet, so it holds none.
    /// </summary>
    public class XmlTestParameters : IXmlTestParameters
    {
    }
}
