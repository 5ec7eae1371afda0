/*
 * Writes the OpticalData handed to the base constructor into a stream through OpticalDataDocument,
 * the format that Cmax2FileReader reads back.
 */
using System.IO;
using Ralsanex.Kernos.Optical;

namespace Ralsanex.Fip.Serialization
{
    /// <summary>
    /// Writes a .cmax2 file.
    /// </summary>
    public class Cmax2FileWriter : FileWriterBase
    {
        public Cmax2FileWriter(OpticalData data)
            : base(data)
        {
        }

        public override void Save(Stream stream)
        {
            OpticalDataDocument.Write(Data, stream);
        }
    }
}
