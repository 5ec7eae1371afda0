/*
 * A list view that does not act on its delegate or editing mode itself: setting Delegate and
 * calling SetEditing only raise internal events for listeners in the same assembly. ActionRowText
 * starts as the localized "Share" resource.
 */
using System;
using Ralsanex.Fip.Resources.Properties.Fip;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.MultiselectView
{
    public class MultiselectListView : ListView
    {
        private IMultiselectListViewDelegate _delegate;

        public IMultiselectListViewDelegate Delegate
        {
            get => _delegate;
            set
            {
                _delegate = value;
                // Raised on every assignment, including null or the same delegate.
                DelegateChanged(this, _delegate);
            }
        }
        public string ActionRowText { get; set; }

        internal event EventHandler<IMultiselectListViewDelegate> DelegateChanged = delegate { };
        internal event EventHandler<bool> EditingModeChanged = delegate { };

        public MultiselectListView(int rowHeight) : base()
        {
            ActionRowText = FipResources.Get("Share");
            HasUnevenRows = true;
            // Rows are at least 44 units high: 30 gives 44, 60 stays 60.
            RowHeight = Math.Max(44, rowHeight);
        }

        public void SetEditing(bool editing)
        {
            EditingModeChanged(this, editing);
        }
    }
}
