namespace Ralsanex.Catalog.Fip.ViewModels.Identification
{
    /// <summary>
    /// The view model of an element that is dragged between drop zones.
    /// </summary>
    public interface IZoneElementViewModel
    {
        /// <summary>
        /// Key used by the zone's id lists and by SetActive.
        /// </summary>
        int Id { get; }

        string Name { get; }

        bool CanClose { get; }

        bool IsActive { get; }
    }
}
