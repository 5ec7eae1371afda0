namespace FipMobile.Ui.Controls
{
    /// <summary>
    /// Marks a view that can be sized.
    /// </summary>
    public interface ISizeableView
    {
    }
}
