/*
 * Creates DragField rows for a zone. Each row gets its own DragAndDropCommand bound to the element
 * and the zone's view model and shares the factory's manager. An initial Update populates the row,
 * so it shows its element before being added to the zone.
 */
using Ralsanex.Catalog.Fip.ViewModels.Identification;

namespace FipMobile.Ui.DragAndDrop
{
    public class DragFieldFactory
    {
        /// <summary>
        /// Stored by SetActiveDropZone, which ActiveDropZone calls from its constructor.
        /// </summary>
        private ActiveDropZone _activeDropZone;

        private readonly DragAndDropManager _dragAndDropManager;

        public DragFieldFactory(DragAndDropManager dragAndDropManager)
        {
            _dragAndDropManager = dragAndDropManager;
        }

        public void SetActiveDropZone(ActiveDropZone activeDropZone)
        {
            _activeDropZone = activeDropZone;
        }

        public DragField CreateDragField(IZoneElementViewModel elementViewModel, IDestinationZoneViewModel parentViewModel, IDropZone parentDropZone)
        {
            DragAndDropCommand command = new DragAndDropCommand(elementViewModel, parentViewModel);
            DragField dragField = new DragField(_dragAndDropManager, parentDropZone, command);
            dragField.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
            dragField.Update(elementViewModel);

            return dragField;
        }
    }
}
