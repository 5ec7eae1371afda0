/*
 * Specializes the shared active/inactive selector view for increments: it passes the increments
 * model to the base, keeps that model and the supplied editor in fields, and returns localized
 * section titles looked up under the "IncrementActive" and "IncrementInactive" resource keys.
 */
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.Resources.Properties.Fip;
using FipMobile.Ui.Controls.Increment;

namespace FipMobile.Ui.Views.Increment
{
    public class IncrementSelectorView : ActiveElementsSelectorView
    {
        internal readonly IncrementsViewModel _viewModel;
        internal IncrementEditor _IncrementEditor;

        public IncrementSelectorView(IncrementsViewModel model, IncrementEditor incrementEditor)
            : base(model)
        {
            _viewModel = model;
            _IncrementEditor = incrementEditor;
        }

        internal override string ActiveSectionName()
        {
            return FipResources.Get("IncrementActive");
        }

        internal override string InactiveSectionName()
        {
            return FipResources.Get("IncrementInactive");
        }     
    }
}
