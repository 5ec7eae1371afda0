using Ralsanex.Kernos.Optical;

namespace Ralsanex.Fip.Serialization
{
    /// <summary>
    /// Reads the content of a measure file.
    /// </summary>
    public abstract class FileReaderBase
    {
        /// <summary>
        /// Cmax2FileReader takes its source in the constructor, so this has no parameter.
        /// </summary>
        public abstract OpticalData Read();
    }
}
