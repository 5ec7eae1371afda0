/*
 * Implements file selection with no dialog: both methods ignore their filters and folder and call
 * the callback at once, on the calling thread, with two nulls.
 */
using Ralsanex.Fip.Models.Files;
using System;

namespace Ralsanex.Fip.Api.Files
{
    public class NullFileSelector : IFileSelector
    {
        public void GetFileToOpen(FileFilterType[] filters, string defaultFolder, Action<string, string> onFileSelected)
        {
            if (onFileSelected != null)
            {
                onFileSelected(null, null);
            }
        }

        public void GetFileToSave(FileFilterType[] filters, string defaultFolder, string proposedFileName, int selectedFilter, Action<string, string> onFileSelected)
        {
            if (onFileSelected != null)
            {
                onFileSelected(null, null);
            }
        }
    }
}
