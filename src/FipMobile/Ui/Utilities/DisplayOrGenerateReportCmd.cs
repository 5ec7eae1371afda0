/*
 * Opens the report of the test under modification, generating it first when no usable report file
 * exists. Execute queues the work on TaskRunner.Current; the task rechecks that a test with a
 * measure is present, settles on a report path (a fresh one from GenerateTestReportCommand,
 * incremented through ReportsRepository if taken), may ask the user whether to regenerate an
 * existing file, runs GenerateAndSaveReportCommand when needed and then hands the test's
 * ReportFilePath to DisplayReportCmd.
 */
using Ralsanex.Mvvm;
using Ralsanex.Fip.Api.Files;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.ViewModels.Models;
using FipMobile.Ui.Commands;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.Models.UserMessages;

namespace FipMobile.Ui.Utilities
{
    internal class DisplayOrGenerateReportCmd : DelegateCommand
    {
        private readonly CommandFactory _commandFactory;
        private readonly TestsSubject _testsSubject;
        private readonly IUserMessageHandler _userMessageViewModel;
        private readonly ReportsRepository _reportRepository;

        public DisplayOrGenerateReportCmd(
            ReportsRepository reportRepository,
            CommandFactory commandFactory,
            TestsSubject testsSubject,
            IUserMessageHandler userMessageViewModel 
            )
        {
            _commandFactory = commandFactory;
            _testsSubject = testsSubject;
            _userMessageViewModel = userMessageViewModel;
            _reportRepository = reportRepository;
        }

        /// <summary>
        /// Enabled only while a current test exists and that test has a measure.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            var measure = GetMeasure();
            return measure != null;
        }

        public override void Execute(object parameter)
        {
            TaskRunner.Current.Run(ExecuteTask);
        }

        private void ExecuteTask()
        {
            // The current modification is read again inside the task, so a test gone by the time
            // the task runs ends it quietly.
            if (!CanExecute(null))
            {
                return;
            }

            var test = GetCurrentTest();
            var regenerateReport = false;

            // Path selection only happens for a test that has no report path yet; a test with one
            // goes straight to the existence check below.
            if (string.IsNullOrEmpty(test.ReportFilePath))
            {
                var generateReportCommand = _commandFactory.GetCommand<GenerateTestReportCommand>();
                var reportPath = generateReportCommand.GetReportFilePath();

                if (System.IO.File.Exists(reportPath))
                {
                    // A taken default path is replaced by the repository's incremented one, and
                    // the generate command is told to use it.
                    reportPath = _reportRepository.GetNextFilePathWithIncrement(reportPath);
                    generateReportCommand.ReportFilePath = reportPath;
                }
                
                if (string.IsNullOrEmpty(reportPath))
                {
                    return;
                }

                if (System.IO.File.Exists(reportPath))
                {
                    // The callback sets regenerateReport only for a Confirmation answer; while it
                    // is false the existing file is adopted as the test's report instead of being
                    // rebuilt.
                    _userMessageViewModel.SetMessage(UserMessageType.WarningHandlePreviousReport,
                        answer => regenerateReport = answer == MessageType.Confirmation);
                    
                    if (regenerateReport == false)
                    {
                        test.ReportFilePath = reportPath;
                    }
                }
            }

            // File.Exists is false for a null or empty path, so a test still without a report path
            // also generates one here.
            if (!System.IO.File.Exists(test.ReportFilePath) || regenerateReport)
            {
                var generateAndSaveReport = _commandFactory.GetCommand<GenerateAndSaveReportCommand>();
                generateAndSaveReport.UseAutoGenerateCommand = false;
                generateAndSaveReport.Execute(null);

                if (generateAndSaveReport.ReportSaved == false)
                {
                    return;
                }
            }

            var displayReportCommand = _commandFactory.GetCommand<DisplayReportCmd>();
            // The path shown is whatever the test holds after the steps above.
            displayReportCommand.SetReportPath(test.ReportFilePath);
            displayReportCommand.Execute(null);
        }

        private FipTest GetCurrentTest()
        {
            return _testsSubject.CurrentModification;
        }

        private ICmaxMeasure GetMeasure()
        {
            var test = GetCurrentTest();

            return test == null ? null : test.Measure;
        }
    }
}
