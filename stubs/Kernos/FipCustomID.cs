// Stand-in for the maker's Kernos measure file model (Ralsanex.Kernos), written from the program's callers.
namespace Ralsanex.Kernos.Optical
{
    /// <summary>
    /// A custom identification field stored in a measure.
    /// </summary>
    public class FipCustomID
    {
        public int OriginalField { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public int Level { get; set; }
    }

    /// <summary>
    /// The configuration of a custom identification field (its order).
    /// </summary>
    public class FipCustomIDConfiguration
    {
        public int OriginalField { get; set; }

        public int Level { get; set; }
    }
}
