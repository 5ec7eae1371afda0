/*
 * Report archive list with its own cell template and row height. Each time it is entered, it
 * reloads the view model's repository before the base Enter begins a refresh and subscribes to
 * notifications.
 */
using FipMobile.Ui.Controls;
using FipMobile.ViewModels.Archive;
using Xamarin.Forms;

namespace FipMobile.Ui.Views
{
    public class ReportArchiveView : ArchiveView
    {
        readonly ReportArchiveViewModel _reportArchiveViewModel;

        internal ReportArchiveView(ReportArchiveViewModel viewModel)
            : base(ReportArchiveViewCell.RowHeight, viewModel)
        {
            ItemTemplate = new DataTemplate(() => new ReportArchiveViewCell());

            _reportArchiveViewModel = viewModel;
        }

        public override void Enter()
        {
            // Reloaded before base.Enter, so the refresh that base.Enter begins runs after the
            // reload.
            _reportArchiveViewModel.RefreshRepository();
            base.Enter();
        }
    }
}
