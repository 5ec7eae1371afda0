/*
 * Saves the current measure test, then generates and saves its report, triggered either by the
 * quick-save button or by auto save. `TrySave` checks preconditions unless forced, marks the test
 * as saving, then runs the save on the caller's thread (forced) or off the UI thread. The
 * `finally` block always clears the saving flag and calls the `SaveComplete` hook, which with
 * `SaveStart` forms empty hooks for subclasses.
 */
using System;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.Capture
{
    public class SaveTestHelper
    {
        private readonly TestsSubject _testsSubject;
        private readonly CommandFactory _commandFactory;

        public SaveTestHelper(TestsSubject testsSubject, CommandFactory commandFactory)
        {
            _testsSubject = testsSubject;
            _commandFactory = commandFactory;
        }

        protected virtual void SaveStart()
        {
        }

        protected virtual void SaveComplete()
        {
        }
        public void TrySaveFromQuickSaveButton()
        {
            TrySave<Commands.SaveTestCommand>(false);
        }

        public void TryAutoSave(bool forceSave)
        {
            TrySave<Commands.AutoSaveTestCommand>(forceSave);
        }

        private void TrySave<TCommand>(bool forceSave) where TCommand : Commands.SaveTestCommand
        {
            FipTest currenTest = _testsSubject.MeasureTest;
            // With no measure test there is nothing to save, and no hook runs.
            if (currenTest == null)
            {
                return;
            }

            TCommand saveCommand = _commandFactory.GetCommand<TCommand>();
            saveCommand.ForceSave = forceSave;
            // An unforced save is skipped when the command cannot execute or the test is already
            // completed. A forced save bypasses both checks.
            if (!forceSave)
            {
                if (!saveCommand.CanExecute(null) || currenTest.IsStateSet(FipTestState.Completed))
                {
                    return;
                }
            }

            SaveStart();
            currenTest.SaveInProgress = true;
            // Never asks to erase a previous report from this path.
            Save(saveCommand, currenTest, false, forceSave);
        }

        private void Save(Commands.SaveTestCommand saveCommand, FipTest currentTest, bool
            erasePreviousReport, bool forceSave)
        {
            // A forced save runs on the caller's thread and has finished when `TryAutoSave`
            // returns. Otherwise it is queued off the UI thread and returns at once.
            if (forceSave)
            {
                Save(saveCommand, currentTest, erasePreviousReport);
            }
            else
            {
                TaskRunner.Current.RunNotOnUiThread(() => Save(saveCommand, currentTest, erasePreviousReport));
            }
        }

        private void Save(Commands.SaveTestCommand saveCommand, FipTest currentTest, bool erasePreviousReport)
        {
            TestFlowTest testFlowTest = currentTest as TestFlowTest;
            try
            {
                if (testFlowTest != null)
                {
                    // Test-flow tests bind the measure to their task before the save command runs.
                    testFlowTest.BindMeasureToTask();
                }

                saveCommand.Execute(true);

                // The report is generated only after the measure was saved; this return still runs
                // the `finally` block.
                if (!saveCommand.IsMeasureSaved)
                    return;

                Commands.GenerateAndSaveReportCommand generateAndSaveReoportCommand = _commandFactory.GetCommand<Commands.GenerateAndSaveReportCommand>();

                if (erasePreviousReport)
                {
                    generateAndSaveReoportCommand.ErasePreviousReport();
                }
                currentTest.ReportFilePath = String.Empty;
                generateAndSaveReoportCommand.ResetReportFilePath();
                generateAndSaveReoportCommand.UseAutoGenerateCommand = true;
                generateAndSaveReoportCommand.Execute(null);
            }
            finally
            {
                // Runs on success, early return or exception, so `SaveInProgress` never stays set
                // after this method.
                if (testFlowTest != null)
                {
                    testFlowTest.SaveCompleted();
                }
                SaveComplete();
                currentTest.SaveInProgress = false;
            }
        }
    }
}
