using System.IO;

namespace Ralsanex.Fip.Models.Files
{
    /// <summary>
    /// Helpers on file paths.
    /// </summary>
    public static class FileExtensions
    {
        /// <summary>
        /// The path taken as a folder: a file path whose file name is still empty (it ends with a separator).
        /// </summary>
        public static string AddFileNameAsPath(this string path)
        {
            // Null and empty come back unchanged, with no separator added.
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            var last = path[path.Length - 1];
            // Either separator counts as a trailing one; "C:\data" becomes "C:\data\" on Windows.
            return last == Path.DirectorySeparatorChar || last == Path.AltDirectorySeparatorChar
                ? path
                : path + Path.DirectorySeparatorChar;
        }
    }
}
