namespace FipMobile.UiNew.Pages
{
    /// <summary>
    /// A view of the application page that is activated when it is shown and deactivated when it is hidden.
    /// </summary>
    public interface IActivableView
    {
        bool Activated { get; }

        void Activate();

        void Deactivate();
    }
}
