using Xamarin.Forms;

namespace FipMobile.Ui.DragAndDrop
{
    /// <summary>
    /// A zone where dragged fields can be dropped.
    /// </summary>
    public interface IDropZone
    {
        /// <summary>
        /// True while the zone can currently take part in drag and drop.
        /// </summary>
        bool IsActive { get; }

        int GetIndex(View view);

        /// <summary>
        /// CanDrop, AcceptDrop and CancelDrop each return a bool with the outcome for the dragged
        /// object.
        /// </summary>
        bool CanDrop(DragAndDropZoneObject dragObject);

        bool AcceptDrop(DragAndDropZoneObject dragObject);

        bool CancelDrop(DragAndDropZoneObject dragObject);
    }
}
