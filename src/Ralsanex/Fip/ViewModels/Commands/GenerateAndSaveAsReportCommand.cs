/*
 * Lets the user choose where to save the current measure test's report, then generates and writes
 * it. Execute opens a save dialog with PDF and XML filters. The preselected filter comes from the
 * last chosen report type or, before any choice, the user preference. The selection callback sets
 * the generate command's path and runs it under a cancellable generating-report message. It saves
 * the bytes unless cancelled, deletes the report if cancelled, and tells the generate command
 * whether it was saved. Enabled follows whether a measure test exists.
 */
using System;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.ViewModels.Models;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class GenerateAndSaveAsReportCommand: ValidStateCommand
    {
        private readonly CommandFactory _commandFactory;
        private readonly IFileService _fileService;
        private readonly IUserMessageHandler _userMessageViewModel;
        private string _filePath;
        private readonly UserPreferencesModel _userPreferencesModel;
        /// <summary>
        /// Taken from the last chosen file's extension. It is Unknown until a file is chosen, and
        /// an unrecognised extension resets it to Unknown.
        /// </summary>
        private ReportFileType _reportType;
        protected readonly TestsSubject _testsSubject;
        private readonly IFileSelector _fileSelector;

        public GenerateAndSaveAsReportCommand(CommandFactory commandFactory, IFileService fileService, IUserMessageHandler userMessageViewModel, TestsSubject testsSubject, IFileSelector fileSelector, UserPreferencesModel userPreferencesModel)
        {
            _commandFactory = commandFactory;
            _fileService = fileService;
            _userMessageViewModel = userMessageViewModel;
            _testsSubject = testsSubject;
            _fileSelector = fileSelector;
            _userPreferencesModel = userPreferencesModel;
        }

        protected override void EnableState()
        {
            Enabled = GetTest() != null;
        }

        private FipTest GetTest()
        {
            return _testsSubject.MeasureTest;
        }

        /// <summary>
        /// Selects the auto-generate command or the plain generate command from the factory; both
        /// are used as GenerateTestReportCommand.
        /// </summary>
        public bool UseAutoGenerateCommand { get; set; }

        public bool ReportCancelled { get; private set; }

        public bool ReportSaved { get; private set; }

        public override void Execute(object parameter)
        {
            var test = GetTest();
            // Requires a measure test, which Enabled checks; the test's save path and name seed
            // the dialog.
            var filename = test.SaveFilePath;
            var currentFilename = test.Name;
            var defaultFileExtensionIndex = 0;

            var defaultReportType = _userPreferencesModel.ReportFileType;

            if (_reportType != ReportFileType.Unknown)
                defaultReportType = _reportType;

            // Pdf, Mht and Html preselect index 1 and Xml index 2; any other type keeps 0.
            // Example: an Xml preference passes 2.
            switch (defaultReportType)
            {
                case ReportFileType.Pdf:
                case ReportFileType.Mht:
                case ReportFileType.Html:
                    defaultFileExtensionIndex = 1;
                    break;
                case ReportFileType.Xml:
                    defaultFileExtensionIndex = 2;
                    break;
            }

            _fileSelector.GetFileToSave(new[] { FileFilterType.PdfDocument,FileFilterType.XmlFile}, filename,currentFilename, defaultFileExtensionIndex, OnFileSelected);
        }

        public void ErasePreviousReport()
        {
            DeleteReport();
        }

        private void DeleteReport()
        {
            var command = GetGenerateCommand();
            _fileService.DeleteReport(command.ReportFilePath);
        }

        private void OnFileSelected(string fileToSave, string fileFolder)
        {
            var command = GetGenerateCommand();
            // Nothing happens when generation cannot run or the dialog returned no file name.
            if (!command.CanExecute(null))
                return;

            if (String.IsNullOrEmpty(fileToSave))
                return;

            // Example: choosing report.xml records Xml, so the next Execute preselects index 2
            // whatever the preference says.
            _reportType = GetReportFileType(_fileService.GetFileExtension(fileToSave));
            _filePath = _fileService.Combine(fileFolder, fileToSave);
            command.ReportFilePath = _filePath;
            ReportCancelled = false;
            ReportSaved = false;

            var message = UserMessageDetail.CreateMessage(UserMessageType.GeneratingReport);
            // The callback only records whether the user answered Cancel; the code here does not
            // stop generation when that happens.
            _userMessageViewModel.SetMessage(message, answer => ReportCancelled = answer == MessageType.Cancel);
            try
            {
                command.Execute(null);
                if (!ReportCancelled)
                {
                    if (command.ReportBytes != null)
                    {
                        _fileService.SaveReport(command.ReportBytes, command.ReportFilePath);
                        ReportSaved = true;
                    }
                }
            }
            finally
            {
                // The message is closed with Ok even when generation throws.
                _userMessageViewModel.CompleteMessage(message, MessageType.Ok);
            }
            if (ReportCancelled)
            {
                // A cancelled report is deleted by its path after the message closes.
                DeleteReport();
            }
            // Keeps the path on the test only when saved, and clears the command's path either
            // way.
            command.SetReportSaved(ReportSaved);
        }

        /// <summary>
        /// Matches exact lower-case extensions that include the dot; anything else gives Unknown.
        /// </summary>
        private ReportFileType GetReportFileType(string extension)
        {
            switch (extension)
            {
                case ".pdf":
                    return ReportFileType.Pdf;
                case ".html":
                    return ReportFileType.Html;
                case ".mht":
                    return ReportFileType.Mht;
                case ".xml":
                    return ReportFileType.Xml;
                default:
                    return ReportFileType.Unknown;
            }
        }

        private GenerateTestReportCommand GetGenerateCommand()
        {
            return UseAutoGenerateCommand ? _commandFactory.GetCommand<AutoGenerateTestReportCommand>() : _commandFactory.GetCommand<GenerateTestReportCommand>();
        }
    }
}
