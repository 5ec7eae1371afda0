/*
 * Stacks the increment editor vertically. From the top it shows the indentation, the edition title
 * and editor, the inactive title with the elements pool, and the active title with the active
 * increments. After placing them, the constructor runs a full refresh, and every later refresh
 * invalidates the measure.
 */
using FipMobile.Ui.Controls;
using FipMobile.Ui.DragAndDrop;
using FipMobile.Ui.Utilities;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.ViewModels.ViewModels;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Xamarin.Forms;

namespace FipMobile.Ui.Views.Increment
{
    public sealed class IncrementViewVertical : IncrementViewBase
    {
        public IncrementViewVertical(IncrementsViewModel viewModel) : base(viewModel, false)
        {
            AddChildren();
            // The children are added first, so the full refresh fills controls that are already
            // placed.
            Refresh(true);
        }

        private void AddChildren()
        {
            AddIndentation();
            AddTitle(GetEditionTitle());
            Children.Add(IncrementEditor);
            AddTitle(GetInactiveTitle());
            Children.Add(ElementsPool);
            AddTitle(GetActiveTitle());
            // The active increments take any extra vertical space at the bottom.
            ActiveIncrements.VerticalOptions = LayoutOptions.FillAndExpand;
            Children.Add(ActiveIncrements);
            Orientation = StackOrientation.Vertical;
        }
        protected override void Refresh(bool fullRefresh)
        {
            base.Refresh(fullRefresh);
            InvalidateMeasure();
        }
    }
}
