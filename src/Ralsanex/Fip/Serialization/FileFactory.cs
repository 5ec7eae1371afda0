using System.IO;
using Ralsanex.Kernos.Optical;

namespace Ralsanex.Fip.Serialization
{
    /// <summary>
    /// Gives the reader and the writer of measure files.
    /// </summary>
    public static class FileFactory
    {
        public static FileReaderBase CreateReader(Stream stream)
        {
            return CreateReader(stream, FileReadType.All);
        }

        /// <summary>
        /// The reader of a measure file; null when the stream is not one.
        /// </summary>
        public static FileReaderBase CreateReader(Stream stream, FileReadType readType)
        {
            // Null for a null stream or one that is not a document, so callers must check.
            if (stream == null || !OpticalDataDocument.IsDocument(stream))
            {
                return null;
            }

            return new Cmax2FileReader(stream, readType);
        }

        public static FileWriterBase CreateWriter(OpticalData data)
        {
            // Every writer is a Cmax2FileWriter.
            return new Cmax2FileWriter(data);
        }
    }
}
