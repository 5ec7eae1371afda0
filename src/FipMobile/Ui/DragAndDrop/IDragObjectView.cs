namespace FipMobile.Ui.DragAndDrop
{
    /// <summary>
    /// Marks a view that can be dragged.
    /// </summary>
    public interface IDragObjectView
    {
    }
}
