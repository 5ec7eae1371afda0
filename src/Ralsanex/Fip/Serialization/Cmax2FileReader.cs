using System.IO;
using Ralsanex.Kernos.Optical;

namespace Ralsanex.Fip.Serialization
{
    /// <summary>
    /// Reads a .cmax2 file (also what the probe sends after an analysis).
    /// </summary>
    public class Cmax2FileReader : FileReaderBase
    {
        private readonly Stream _stream;

        public Cmax2FileReader(Stream stream, FileReadType readType)
        {
            _stream = stream;
            ReadType = readType;
        }

        public FileReadType ReadType { get; }

        public override OpticalData Read()
        {
            // The stream is not disposed here; whoever passed it owns it.
            return OpticalDataDocument.Read(_stream);
        }
    }
}
