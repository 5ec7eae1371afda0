// Stand-in for the maker's Kernos measure file model (Ralsanex.Kernos), written from the program's callers.
namespace Ralsanex.Kernos.Optical
{
    /// <summary>
    /// Identifier of one measure of a multi-measure.
    /// </summary>
    public class MultiMeasureInfo
    {
        public MultiMeasureInfo()
        {
        }

        public MultiMeasureInfo(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; set; }
    }
}
