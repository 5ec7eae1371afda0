/*
 * Generates and saves the current test's report to the generate command's path, without asking the
 * user; the generate command fills in that path when it is empty. Execute resets the cancel and
 * saved flags and runs the generate command under a cancellable generating-report message. Unless
 * cancelled, it stores the bytes through the overridable SaveReport; if cancelled, it deletes the
 * report. It then passes the saved flag to the generate command. CanExecute delegates to whichever
 * generate command is selected.
 */
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class GenerateAndSaveReportCommand: DelegateCommand
    {
        private readonly CommandFactory _commandFactory;
        private readonly IFileService _fileService;
        private readonly IUserMessageHandler _userMessageViewModel;

        public GenerateAndSaveReportCommand(CommandFactory commandFactory, IFileService fileService, IUserMessageHandler userMessageViewModel)
        {
            _commandFactory = commandFactory;
            _fileService = fileService;
            _userMessageViewModel = userMessageViewModel;
        }

        public bool UseAutoGenerateCommand { get; set; }

        public bool ReportCancelled { get; private set; }

        public bool ReportSaved { get; private set; }

        public void ResetReportFilePath()
        {
            // Clearing the path makes the next generation derive it again from the measure file
            // and the preferred extension.
            GetGenerateCommand().ReportFilePath = string.Empty;
        }

        public override bool CanExecute(object parameter)
        {
            return GetGenerateCommand().CanExecute(parameter);
        }

        public override void Execute(object parameter)
        {
            var command = GetGenerateCommand();

            if (!command.CanExecute(parameter))
                return;

            ReportCancelled = false;
            ReportSaved = false;

            var message = UserMessageDetail.CreateMessage(UserMessageType.GeneratingReport);
            _userMessageViewModel.SetMessage(message, answer => ReportCancelled = answer == MessageType.Cancel);
            try
            {
                command.Execute(null);
                if (!ReportCancelled)
                {
                    // No bytes means generation failed or the path had an unsupported extension;
                    // ReportSaved then stays false.
                    if(command.ReportBytes != null)
                        ReportSaved = SaveReport(command);
                }
            }
            finally
            {
                _userMessageViewModel.CompleteMessage(message, MessageType.Ok);
            }
            if (ReportCancelled)
            {
                // Runs before SetReportSaved clears the command's path, so it targets the path
                // just used.
                DeleteReport();
            }
            command.SetReportSaved(ReportSaved);
        }

        /// <summary>
        /// Subclasses can change how the bytes are stored; the return value becomes ReportSaved.
        /// </summary>
        protected virtual bool SaveReport(GenerateTestReportCommand reportCommand)
        {
            _fileService.SaveReport(reportCommand.ReportBytes, reportCommand.ReportFilePath);
            return true;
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

        private GenerateTestReportCommand GetGenerateCommand()
        {
            return UseAutoGenerateCommand ? _commandFactory.GetCommand<AutoGenerateTestReportCommand>() : _commandFactory.GetCommand<GenerateTestReportCommand>();
        }
    }
}
