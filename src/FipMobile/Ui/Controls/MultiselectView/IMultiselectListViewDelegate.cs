using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ralsanex.Mvvm;

namespace FipMobile.Ui.Controls.MultiselectView
{
    /// <summary>
    /// Answers the selection, export and deletion of the items of a multiselect list view.
    /// </summary>
    public interface IMultiselectListViewDelegate
    {
        void UserSelectedItem(NotifierObject item, int index);

        bool UserAskedToExportItems(List<NotifierObject> itemsToExport, Action completionHandler);

        /// <summary>
        /// Unlike the other members, this one is asynchronous, so an implementation can await
        /// before answering.
        /// </summary>
        Task<bool> UserAskedToDeleteItems(int[] indexes);
    }
}
