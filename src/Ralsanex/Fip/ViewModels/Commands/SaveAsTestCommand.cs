/*
 * Saves the current test under a user-chosen file name and then regenerates its report for that
 * name. Execute opens a save dialog limited to measure files, starting in the test's SaveFilePath
 * with the test name as the default. The selector then calls OnFileSelected with the result.
 * OnFileSelected saves through TestsSubject, clears the stored report path and asks
 * GenerateAndSaveReportCommand to auto-generate a new report, logging any exception.
 */
using System;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class SaveAsTestCommand : SaveTestCommand
    {
        #region Members

        private readonly IFileSelector _fileSelector;
        protected readonly IFileService _fileService;
        private readonly CommandFactory _commandFactory;
        /// <summary>
        /// Set on each Execute from the test's SaveFilePath, so it holds only the folder given to
        /// the latest dialog.
        /// </summary>
        private string _defaultFolder;

        #endregion

        public SaveAsTestCommand(TestsSubject testsSubject,
                                 IFileSelector fileSelector,
                                 IFileService fileService,
                                 CommandFactory commandFactory,
                                 IAnalyticsTracker analyticsTracker)
            : base(testsSubject, analyticsTracker)
        {
            _fileSelector = fileSelector;
            _fileService = fileService;
            _commandFactory = commandFactory;
        }

        #region ICommand implementation

        public override void Execute(object parameter)
        {
            // CanExecute is false with no current test, which keeps the MeasureTest reads below
            // from running on null.
            if (!CanExecute(null))
                return;

            var measure = TestsSubject.MeasureTest;
            var defaultName = TestsSubject.MeasureTest.Name;

            _defaultFolder = measure.SaveFilePath;
            _fileSelector.GetFileToSave(new[] { FileFilterType.CmaxMeasure },
                                        _defaultFolder,
                                        defaultName,
                                        0,
                                        OnFileSelected);
        }

        #endregion

        #region Private methods

        private void OnFileSelected(string fileToSave, string fileFolder)
        {
            // A null or empty name stops here, and SaveInProgress and Enabled are left as they
            // were.
            if (string.IsNullOrEmpty(fileToSave))
                return;
            
            // While this is true, the base EnableState reports the command disabled.
            SaveInProgress = true;
            try
            {
                TestsSubject.SaveTestAs(fileToSave);
                
                var generateAndSaveReportCommand = _commandFactory.GetCommand<GenerateAndSaveReportCommand>();
                //Force report generation using the new file name
                TestsSubject.CurrentModification.ReportFilePath = string.Empty;
                // Both the model's ReportFilePath and the report command's path are reset before
                // Execute, so the report is not tied to the old file.
                generateAndSaveReportCommand.ResetReportFilePath();
                generateAndSaveReportCommand.UseAutoGenerateCommand = true;
                generateAndSaveReportCommand.Execute(null);
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
            }
            finally
            {
                // Enabled is forced back to true even when saving or report generation threw.
                SaveInProgress = false;
                Enabled = true;
            }
        }
        #endregion
    }
}
