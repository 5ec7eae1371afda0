using System;
using System.Collections;
using FipMobile.Ui.Controls.MultiselectView;

namespace FipMobile.ViewModels.Archive
{
    /// <summary>
    /// The view model of a list of files that can be opened, shared and deleted.
    /// </summary>
    public interface IFileOperationsViewModel : IMultiselectListViewDelegate
    {
        /// <summary>
        /// The files listed; NotifyToRefreshView asks the view to redraw them.
        /// </summary>
        IList Files { get; }

        event EventHandler NotifyToRefreshView;
    }
}
