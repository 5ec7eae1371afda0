/*
 * Shows stored report files. The repository is populated when the view model is built and again on
 * RefreshRepository, and selecting an item hands its path to the display-report command.
 */
using System.Collections;
using FipMobile.Ui.Commands;
using Ralsanex.Fip.Api.Files;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Mvvm;
using FipMobile.Ui.Utilities;

namespace FipMobile.ViewModels.Archive
{
    class ReportArchiveViewModel : ArchiveViewModel<ReportsRepository>
    {
        private readonly DisplayReportCmd _displayReportCommand;

        public ReportArchiveViewModel(ShareFileCmd shareCommand, IUserMessageHandler userMessageViewModel, ReportsRepository reportRepository, DisplayReportCmd displayReportCommand) : base(shareCommand, reportRepository, userMessageViewModel)
        {
            _displayReportCommand = displayReportCommand;
            FileRepository.UpdateRepository();
        }

        public override IList Files
        {
            get
            {
                return FileRepository.ReportFiles;
            }
        }

        /// <summary>
        /// Items are expected to be ReportFileModel. The path must be set on the command before
        /// Execute, which is called with null.
        /// </summary>
        public override void UserSelectedItem(NotifierObject item, int index)
        {
            var reportItem = item as Ralsanex.Fip.Models.Files.ReportFileModel;
            _displayReportCommand.SetReportPath(reportItem.FilePath);
            _displayReportCommand.Execute(null);
        }

        public void RefreshRepository()
        {
            FileRepository.UpdateRepository();
        }
    }
}
