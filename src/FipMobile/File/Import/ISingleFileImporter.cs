namespace FipMobile.File.Import
{
    /// <summary>
    /// Copies one imported file to its place in the application folders.
    /// </summary>
    public interface ISingleFileImporter
    {
        void ImportSingleFile(string sourcePath, string destinationPath);

        void ImportSingleFile(string sourcePath, string destinationPath, bool overWrite);

        /// <summary>
        /// TestConfigImportService calls this with an empty destination path.
        /// </summary>
        void FinishedImportingSingleFileAction(string sourcePath, string destinationPath);
    }
}
