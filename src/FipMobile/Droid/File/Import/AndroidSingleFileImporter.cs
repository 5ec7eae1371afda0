using System.IO;
using FipMobile.File.Import;

namespace FipMobile.Droid.File.Import
{
    /// <summary>
    /// Used to import one AND ONLY one file
    /// </summary>
    public class AndroidSingleFileImporter : ISingleFileImporter
    {

        public AndroidSingleFileImporter()
        {
        }

        /// <summary>
        /// This overload never overwrites. File.Copy throws IOException if the destination already
        /// exists.
        /// </summary>
        public void ImportSingleFile(string sourcePath, string destinationPath)
        {
            ImportSingleFile(sourcePath, destinationPath, false);
        }

        /// <summary>
        /// Imports a single file
        /// </summary>
        /// <param name="sourcePath">Path of source file</param>
        /// <param name="destinationPath">Path of destination file</param>
        public void ImportSingleFile(string sourcePath, string destinationPath, bool overWrite)
        {
            // File.Copy does not create missing folders, so the destination folder is created
            // first.
            var folder = Path.GetDirectoryName(destinationPath);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

           System.IO.File.Copy(sourcePath, destinationPath, overWrite);
        }


        /// <summary>
        /// Intentionally empty. Nothing needs to happen after a copy on this platform.
        /// </summary>
        public void FinishedImportingSingleFileAction(string sourcePath, string destinationPath)
        {

        }

        public void ImportSingleFile(string destinationPath, byte[] data)
        {
            // Make sure that folder exists
            var folder = Path.GetDirectoryName(destinationPath);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // FileMode.Create truncates an existing file, so this overload always overwrites.
            using (var tmp = new FileStream(destinationPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                tmp.Write(data, 0, data.Length);
            }
        }
    }
}
