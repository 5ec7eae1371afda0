/*
 * A list view that asks for a height covering one row per element in the view model plus two more
 * rows, instead of the height the base measurement gives. Refresh raises RefreshCells so that
 * subscribers can update their cells. The section names are virtual so that subclasses can change
 * them.
 */
using System;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Xamarin.Forms;

namespace FipMobile.Ui.Views
{
    public class ActiveElementsSelectorView : ListView
    {
        internal event EventHandler<object> RefreshCells;

        /// <summary>
        /// Static and writable, so one change affects every instance created after it. The
        /// constructor copies it into RowHeight, and the measurement reads RowHeight.
        /// </summary>
        public static int Default_RowHeight = 44;

        internal IDestinationZoneViewModel _viewModel;

        public ActiveElementsSelectorView(IDestinationZoneViewModel viewModel)
        {
            _viewModel = viewModel;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Center;
            RowHeight = Default_RowHeight;
        }

        public void Refresh()
        {
            // Passes null as the event argument, and does nothing when no handler is subscribed.
            RefreshCells?.Invoke(this, null);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            SizeRequest request = base.OnMeasure(widthConstraint, heightConstraint);

            // The height is replaced only when at least one constraint is positive; otherwise the
            // base request is returned as is.
            if (widthConstraint > 0 || heightConstraint > 0)
            {
                Size size = GetDesiredSizeFromModel(request.Request);
                request.Request = size;
            }

            return request;
        }

        private Size GetDesiredSizeFromModel(Size currentSizeRequest)
        {
            Size size = currentSizeRequest;

            // Only the height changes; the width comes from the base request. With 3 elements at
            // the default 44, the height is 3*44 + 2*44 = 220.
            size.Height = (_viewModel.GetElements().Count * RowHeight) + (2 * RowHeight);

            return size;
        }

        internal virtual string ActiveSectionName()
        {
            return "Active";
        }

        internal virtual string InactiveSectionName()
        {
            return "Inactive";
        }
    }
}
