/*
 * Archive list views bound to a file-operations view model, which supplies the Files collection as
 * items and also acts as the list's Delegate. Enter and Leave each begin a refresh and then add or
 * remove the handler for the view model's refresh notification. CMaxArchiveView adds its own cell
 * template and row height.
 */
using FipMobile.Ui.Controls;
using FipMobile.Ui.Controls.MultiselectView;
using FipMobile.ViewModels.Archive;
using System;
using Xamarin.Forms;

namespace FipMobile.Ui.Views
{
    public class ArchiveView : MultiselectListView
    {
        readonly IFileOperationsViewModel _viewModel;

        public ArchiveView(int rowHeight, IFileOperationsViewModel viewModel)
            : base(rowHeight)
        {
            _viewModel = viewModel;
            ItemsSource = _viewModel.Files;

            Delegate = _viewModel;
        }

        public virtual void Enter()
        {
            BeginRefresh();
            // Leave must remove this handler; until it does, the view model holds a reference to
            // the view and keeps calling BeginRefresh on it.
            _viewModel.NotifyToRefreshView += RefreshView;
        }

        public virtual void Leave()
        {
            BeginRefresh();
            _viewModel.NotifyToRefreshView -= RefreshView;
        }

        void RefreshView(object sender, object args)
        {
            BeginRefresh();
        }
    }

    class CMaxArchiveView : ArchiveView
    {
        public CMaxArchiveView(CMaxArchiveViewModel viewModel)
            : base(CMaxArchiveViewCell.RowHeight, viewModel)
        {
            // The row height given to the base comes from this same cell type, so the two stay
            // matched.
            ItemTemplate = new DataTemplate(() => new CMaxArchiveViewCell());
        }
    }
}
