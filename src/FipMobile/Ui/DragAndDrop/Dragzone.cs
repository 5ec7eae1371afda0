/*
 * Coordinates a drag between fields and drop zones. A field's DragAndDropZoneObject reports the
 * start of a drag to the manager, which remembers the dragged field. Later drop queries ask the
 * target zone and, on acceptance, write the element's new active state and position into the zone
 * view model. DragAndDropZoneObject forwards every zone query to its parent zone.
 */
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Xamarin.Forms;

namespace FipMobile.Ui.DragAndDrop
{
    public class DragAndDropManager
    {
        /// <summary>
        /// Must be set by StartDragAndDrop before CanDrop, AcceptDrop or CancelDrop run, as those
        /// dereference it without a null check.
        /// </summary>
        private DragField _currentDragField;

        private readonly IDestinationZoneViewModel _viewModel;

        public DragAndDropManager(IDestinationZoneViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public void StartDragAndDrop(DragField dragField)
        {
            _currentDragField = dragField;
        }

        public bool CanDrop(IDropZone zone)
        {
            return zone.CanDrop(_currentDragField.DragObject);
        }

        public bool AcceptDrop(IDropZone zone, View zoneDropView)
        {
            if (!zone.AcceptDrop(_currentDragField.DragObject))
            {
                return false;
            }

            var index = zone.GetIndex(zoneDropView);
            // The dropped element becomes active or inactive according to the target zone, at the
            // index of the view it was dropped on.
            var active = zone.IsActive;

            var id = _currentDragField.ElementId;
            _viewModel.SetActive(id, active, index);

            return true;
        }

        public bool CancelDrop(IDropZone zone)
        {
            return zone.CancelDrop(_currentDragField.DragObject);
        }

        public void ReturnToOriginalDropZone(DragField dragField)
        {
            _viewModel.SetActive(dragField.ElementId, false, -1);
        }
    }

    public class DragAndDropZoneObject : IDropZone
    {
        public DragAndDropManager Manager { get; private set; }

        public IDropZone Parent { get; private set; }

        public bool IsActive { get { return Parent.IsActive; } }

        public DragAndDropZoneObject(DragAndDropManager manager, IDropZone parent)
        {
            Manager = manager;
            Parent = parent;
        }

        public bool StartDrag(DragField dragField)
        {
            Manager.StartDragAndDrop(dragField);
            
            // Always reports success.
            return true;
        }

        public int GetIndex(View view)
        {
            return Parent.GetIndex(view);
        }

        public bool CanDrop(DragAndDropZoneObject dragObject)
        {
            return Parent.CanDrop(dragObject);
        }

        public bool AcceptDrop(DragAndDropZoneObject dragObject)
        {
            return Parent.AcceptDrop(dragObject);
        }

        public bool CancelDrop(DragAndDropZoneObject dragObject)
        {
            return Parent.CancelDrop(dragObject);
        }
    }
}
