/*
 * Selects active and inactive autonaming elements on top of the shared selector view. It passes
 * the model to the base class, keeps its own typed reference, and supplies localized section
 * titles using the keys "ActiveIdentifiers" and "InactiveIdentifiers".
 */
using FipMobile.Ui.Controls.Autonaming;
using FipMobile.Ui.Utilities;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.Resources.Properties.Optical;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FipMobile.Ui.Views.Autonaming
{
    public class AutonamingFilenameSelectionView : ActiveElementsSelectorView
    {
        /// <summary>
        /// Holds the same instance given to the base constructor, typed as AutonamingViewModel.
        /// </summary>
        internal readonly AutonamingViewModel _viewModel;

        public AutonamingFilenameSelectionView(AutonamingViewModel model) :base(model)
        {
            _viewModel = model;
        }

        internal override string ActiveSectionName()
        {
            return Ralsanex.Fip.Resources.Properties.Fip.FipResources.Get("ActiveIdentifiers");
        }

        internal override string InactiveSectionName()
        {
            return Ralsanex.Fip.Resources.Properties.Fip.FipResources.Get("InactiveIdentifiers");
        }
    }
}
