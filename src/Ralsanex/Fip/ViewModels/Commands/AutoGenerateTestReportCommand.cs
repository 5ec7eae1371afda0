/*
 * Report command that can execute only when the base GenerateTestReportCommand allows it and the
 * AutoCreatePdf user preference is set. Construction and execution come entirely from the base
 * class.
 */
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.ViewModels.Models;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class AutoGenerateTestReportCommand : GenerateTestReportCommand
    {
        public AutoGenerateTestReportCommand(TestsSubject testsSubject, IFileService fileService,
            IReportService reportService, UserPreferencesModel userPreferences, IAnalyticsTracker analyticsTracker)
            : base(testsSubject, fileService, reportService, userPreferences, analyticsTracker)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // The base check runs first, so the preference is read only when the base already
            // allows execution.
            if (!base.CanExecute(parameter))
                return false;

            return UserPreferences.AutoCreatePdf;
        }
    }
}
