namespace FipMobile.Ui.Controls
{
    /// <summary>
    /// Marks an image view that can be zoomed.
    /// </summary>
    public interface IZoomableImage
    {
    }
}
