/*
 * A save command whose Execute, when CanExecute allows, hands the whole job to
 * SaveTestHelper.TrySaveFromQuickSaveButton. It does not use the base SaveTestCommand path, so
 * ForceSave and the base SaveInProgress handling do not apply here.
 */
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.ViewModels.ViewModels.Capture;
using Ralsanex.Fip.ViewModels.Services;
using Ralsanex.Fip.ViewModels.Models;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class QuickSaveTestCommand : SaveTestCommand
    {
        private readonly SaveTestHelper _saveTestHelper;

        public QuickSaveTestCommand(TestsSubject testsSubject, SaveTestHelper saveTestHelper, IAnalyticsTracker analyticsTracker)
            : base(testsSubject, analyticsTracker)
        {
            _saveTestHelper = saveTestHelper;
        }

        public override void Execute(object parameter)
        {
            if (!CanExecute(null))
                return;

            _saveTestHelper.TrySaveFromQuickSaveButton();
        }
    }
}
