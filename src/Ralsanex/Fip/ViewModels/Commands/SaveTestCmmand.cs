/*
 * Base save command for the current test. Execute disables the command, marks a save in progress
 * and runs TestsSubject.SaveTest either on the calling thread or off the UI thread. The result is
 * stored in IsMeasureSaved and an analytics event is tracked. The finally block in Save restores
 * the enabled state.
 */
using System;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class SaveTestCommand : ValidStateCommand
    {
        protected bool SaveInProgress { get; set; }

        protected readonly TestsSubject TestsSubject;
        private readonly IAnalyticsTracker analyticsTracker;

        public SaveTestCommand(TestsSubject testsSubject, IAnalyticsTracker analyticsTracker)
        {
            TestsSubject = testsSubject;
            this.analyticsTracker = analyticsTracker;
        }

        public bool IsMeasureSaved { get; set; }

        public bool ForceSave { get; set; }

        protected override void EnableState()
        {
            FipTest test = TestsSubject.MeasureTest;
            // The command is enabled only with a current test and no save running. CanExecute uses
            // this when the valid-state callback passes.
            Enabled = test != null && !SaveInProgress;
        }

        public override void Execute(object parameter)
        {
            // ForceSave lets a save proceed even when CanExecute returns false.
            if (!CanExecute(null) && !ForceSave)
                return;

            Enabled = false;
            SaveInProgress = true;

            // Only a boxed true runs Save synchronously. Any other parameter, including null or
            // false, runs it off the UI thread, so IsMeasureSaved is not yet updated when Execute
            // returns.
            if (parameter != null && parameter is bool && (bool)parameter)
                Save();
            else
                TaskRunner.Current.RunNotOnUiThread(Save);
        }

        private void Save()
        {
            try
            {
                IsMeasureSaved = TestsSubject.SaveTest();
                // The event is tracked whenever SaveTest returns, whether its result is true or
                // false, and skipped if it throws.
                analyticsTracker.TrackEvent("OnStoreCapture");
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
            }
            finally
            {
                // Resetting here means a failed save does not leave the command disabled.
                SaveInProgress = false;
                Enabled = true;
            }
        }
    }
}
