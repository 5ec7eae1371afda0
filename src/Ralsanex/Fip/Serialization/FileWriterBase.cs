/*
 * Saves the data through the subclass's stream writer into a sibling ".tmp" file, creating any
 * missing folders first, then moves that file onto the path, replacing any file already there.
 */
using System.IO;
using Ralsanex.Kernos.Optical;

namespace Ralsanex.Fip.Serialization
{
    /// <summary>
    /// Writes measure data as a measure file.
    /// </summary>
    public abstract class FileWriterBase
    {
        protected FileWriterBase(OpticalData data)
        {
            Data = data;
        }

        public OpticalData Data { get; }

        public void Save(string filePath)
        {
            var directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var temporaryPath = filePath + ".tmp";
            using (var stream = new FileStream(temporaryPath, FileMode.Create, FileAccess.Write))
            {
                Save(stream);
            }

            // When the stream write throws, this move is skipped, so a file already at the path is
            // left as it was.
            File.Move(temporaryPath, filePath, true);
        }

        public abstract void Save(Stream stream);
    }
}
