/*
 * Creates archives by file name and adds text or byte entries to an archive given by name.
 */
namespace Ralsanex.Fip.Api.Files
{
    internal interface IZipArchiveService
    {
        IZipArchive CreateArchive(string fileName);
        void AddEntryToArchive(string archiveName, string entryName, string content);
        void AddEntryToArchive(string archiveName, string entryName, byte[] content);
    }
}
