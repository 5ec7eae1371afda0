/*
 * Handles measure files with the .cmax2 and .cmax extensions. Opening runs LoadMeasureCommand on
 * the source path. Importing copies the file into the default data folder under a non-clashing
 * name through the single-file importer. The base gets an empty import extension list, so
 * CanImportFile is false for every path, and ImportFile only copies when called with
 * validateExtension set to false.
 */
using System.IO;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Mvvm;

namespace FipMobile.File.Import
{
    internal class CMax2ImportService : BaseImportService
    {
        private readonly ISingleFileImporter _singleFileImporter;
        private readonly IFilesInfo _filesInfo;
        private readonly CommandFactory _commandFactory;
        
        public CMax2ImportService(ISingleFileImporter singleFileImporter,
            IFilesInfo filesInfo,
            IUserMessageHandler userMessageViewModel,
            CommandFactory commandFactory) : base(new string[]{},  new string[] { ".cmax2", ".cmax" }, userMessageViewModel)
        {
            _singleFileImporter = singleFileImporter;
            _filesInfo = filesInfo;
            _commandFactory = commandFactory;
        }
        
        public override FileImportModel OpenFile(string sourcePath)
        {
            FileImportModel fileImport = new FileImportModel(sourcePath);
            if (!CanOpenFile(sourcePath))
            {
                fileImport.ImportStatus = FileImportModel.FileImportStatus.InvalidFileExtension;
                return fileImport;
            }

            // The command is fetched from the factory and run with the source path. The returned
            // model keeps its initial status, because nothing reads the command's outcome back.
            BaseCommand command = _commandFactory.GetCommand<LoadMeasureCommand>();
            command.Execute(fileImport.SourceFilePath);
            
            return fileImport;
        }

        public override FileImportModel ImportFile(string sourcePath, bool useTestCfgService = false, bool validateExtension = true)
        {
            FileImportModel fileImport = new FileImportModel(sourcePath);
            if (validateExtension && !CanImportFile(sourcePath))
            {
                fileImport.ImportStatus = FileImportModel.FileImportStatus.InvalidFileExtension;
                return fileImport;
            }
            
            string dataFolderPath = _filesInfo.DefaultDataFolder;
            string destPath = Path.Combine(dataFolderPath, fileImport.SourceFileName);
            // A clash in the data folder is resolved by suffixing, so m.cmax2 becomes m-1.cmax2.
            // The comparison with the source path below uses this final destination.
            if (System.IO.File.Exists(destPath)) destPath = GetNextFilename(destPath);
            if (fileImport.SourceFilePath == destPath)
            {
                fileImport.ImportStatus = FileImportModel.FileImportStatus.FileAlreadyExist;
                return fileImport;
            }
            fileImport.DestinationFilePath = destPath;
            _singleFileImporter.ImportSingleFile(fileImport.SourceFilePath, destPath);
            
            return fileImport;
        }
    }
}
