/*
 * A drop zone for filename parts that invalidates its own layout after the base class reorders its
 * children, so the new order is laid out again.
 */
using FipMobile.Ui.DragAndDrop;
using Ralsanex.Catalog.Fip.ViewModels.Identification;

namespace FipMobile.Ui.Controls.Autonaming
{
    public class ActiveFilenameDropZone : ActiveDropZone
    {
        public ActiveFilenameDropZone(AutonamingViewModel viewModel, DragAndDropManager dragAndDropManager, DragFieldFactory dragFieldFactory)
            : base(viewModel, dragAndDropManager, dragFieldFactory)
        {
        }

        public override void Reorder()
        {
            // ReSharper disable once RedundantBaseQualifier
            base.Reorder();
            InvalidateLayout();
        }
    }
}
