using System;

namespace Ralsanex.Fip.Models.Files
{
    /// <summary>
    /// Asks the user for a file to open or to save.
    /// </summary>
    public interface IFileSelector
    {
        /// <summary>
        /// The choice arrives through the callback rather than a return value, so it may come
        /// later.
        /// </summary>
        void GetFileToOpen(FileFilterType[] filters, string defaultFolder, Action<string, string> onFileSelected);

        void GetFileToSave(FileFilterType[] filters, string defaultFolder, string proposedFileName, int selectedFilter, Action<string, string> onFileSelected);
    }
}
