/*
 * Auto-save variant of SaveTestCommand that narrows when saving is enabled. It starts from the
 * base enable state and then applies rules that depend on the current measure test: its completion
 * and fault state, its measure's dirty flag, whether it is a test-flow test, and the user
 * preferences for its verdict.
 */
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.ViewModels.Models;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class AutoSaveTestCommand : SaveTestCommand
    {
        private readonly UserPreferencesModel _userPreferencesModel;
        
        public AutoSaveTestCommand(TestsSubject testsSubject, UserPreferencesModel userPreferencesModel, IAnalyticsTracker analyticsTracker) 
            : base(testsSubject, analyticsTracker)
        {
            _userPreferencesModel = userPreferencesModel;
        }

        protected override void EnableState()
        {
            base.EnableState();

            // When the base has already disabled the command, the test-specific rules below are
            // skipped.
            if (!Enabled)
                return;

            var test = TestsSubject.MeasureTest;
            
            // With no current measure test there is nothing to save, so the command is disabled.
            if (test == null)
            {
                Enabled = false;
                return;
            }
            
            // A completed test can be saved again only when it is flagged faulty or its measure is
            // flagged dirty.
            if (test.IsStateSet(FipTestState.Completed))
                Enabled = test.IsStateSet(FipTestState.Faulty) || test.Measure.IsDirty;
            else 
            {
                // Test-flow tests that are not completed are always saveable. Other tests defer to
                // the user preferences, which receive the measure result converted to a nullable
                // verdict.
                if (test is TestFlowTest)
                    Enabled = true;
                else
                    Enabled = _userPreferencesModel.CanSave(test.Measure.Result.ToNullableVerdict());
            }
        }

        private bool CanSaveCurrentTestFlowTest(FipTest test)
        {
            if (test == null)
                return false;

            return !test.IsStateSet(FipTestState.Completed) || (test.IsStateSet(FipTestState.Faulty) || test.Measure.IsDirty);
        }
    }
}
