/*
 * An abstract StackLayout base for drop targets that holds the drag-and-drop manager and an active
 * flag, both fixed at construction. Subclasses decide whether a dragged object can be dropped,
 * accepted or cancelled.
 */
using Xamarin.Forms;

namespace FipMobile.Ui.DragAndDrop
{
    public abstract class DropZone : StackLayout, IDropZone
    {
        public bool IsActive { get; private set; }
        public DragAndDropManager DragAnDropManager { get; private set; }

        protected DropZone(DragAndDropManager dragAndDropManager, bool isActive)
        {
            DragAnDropManager = dragAndDropManager;
            IsActive = isActive;
        }

        public abstract bool CanDrop(DragAndDropZoneObject dragObject);
        public abstract bool AcceptDrop(DragAndDropZoneObject dragObject);
        public abstract bool CancelDrop(DragAndDropZoneObject dragObject);

        /// <summary>
        /// Counts visible children only. With children A (hidden), B and C, C gives 1. A view that
        /// is not found also gives 0, the same as the first visible child.
        /// </summary>
        public int GetIndex(View view)
        {
            int index = 0;

            foreach (View child in Children)
            {
                if (!child.IsVisible) continue;

                if (child == view)
                {
                    return index;
                }

                index++;
            }

            return 0;
        }
    }
}
