/*
 * Drop zone for increments that highlights the drag field matching the view model's selected
 * increment id. After each base Refresh or Reorder the children may have been rebuilt or moved, so
 * SelectElement runs again to clear the previous highlight and mark the field whose ElementId
 * matches.
 */
using FipMobile.Ui.DragAndDrop;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using System.Linq;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.Increment
{
    public class ActiveIncrementDropZone : ActiveDropZone
    {
        private readonly IncrementsViewModel _viewModel;

        private DragField _selected;

        public ActiveIncrementDropZone(IncrementsViewModel viewModel, DragAndDropManager dragAndDropManager, DragFieldFactory dragFieldFactory)
            : base(viewModel, dragAndDropManager, dragFieldFactory)
        {
            _viewModel = viewModel;
        }

        public void SelectElement()
        {
            // A negative id returns early and leaves any existing highlight in place.
            if (_viewModel.SelectedIncrementId < 0)
                return;

            if (_selected != null)
                _selected.SetSelected(false);

            // The exact type comparison skips children of types derived from DragField.
            var fields = Children.Where(x => x.GetType() == typeof(DragField)).Cast<DragField>().ToList();
            _selected = fields.FirstOrDefault(x => x.ElementId == _viewModel.SelectedIncrementId);

            // With no match the previous field is already deselected and _selected is now null.
            if (_selected == null)
                return;

            _selected.SetSelected(true);
        }

        public override void Refresh()
        {
            // ReSharper disable once RedundantBaseQualifier
            base.Refresh();
            SelectElement();
        }

        public override void Reorder()
        {
            // ReSharper disable once RedundantBaseQualifier
            base.Reorder();
            SelectElement();
        }
    }
}
