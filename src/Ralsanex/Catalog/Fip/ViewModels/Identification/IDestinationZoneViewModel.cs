using System.Collections.Generic;

namespace Ralsanex.Catalog.Fip.ViewModels.Identification
{
    /// <summary>
    /// The view model of a drop zone: its elements and which of them are active.
    /// </summary>
    public interface IDestinationZoneViewModel
    {
        string ZoneDescription { get; }

        List<IZoneElementViewModel> GetElements();

        /// <summary>
        /// Returns element ids, not view models; match them against IZoneElementViewModel.Id.
        /// </summary>
        List<int> GetActiveElements();

        List<int> GetInactiveElements();

        /// <summary>
        /// elementId is an Id of one of the elements from GetElements.
        /// </summary>
        void SetActive(int elementId, bool active, int order);
    }
}
