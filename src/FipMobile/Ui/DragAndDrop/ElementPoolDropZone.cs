/*
 * A drop zone that holds drag fields for zone elements and is always created inactive. CreateField
 * records an element id and adds a factory-built field. Refresh then reuses those fields and never
 * creates new ones. It asks the view model which elements are inactive, keeps only ids this zone
 * owns, shows one field per such id rebound to that element, and hides the rest. Drops are
 * accepted only from objects belonging to this zone's manager.
 */
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Xamarin.Forms;

namespace FipMobile.Ui.DragAndDrop
{
    public class ElementPoolDropZone : DropZone
    {
        private readonly IDestinationZoneViewModel _viewModel;
        private readonly DragFieldFactory _dragFieldFactory;
        /// <summary>
        /// Ids of the elements this zone made fields for. Refresh uses them to ignore inactive
        /// elements that live in another zone.
        /// </summary>
        private readonly List<int> _elementIds;

        public ElementPoolDropZone(IDestinationZoneViewModel viewModel, DragAndDropManager dragAndDropManager, DragFieldFactory dragFieldFactory) : base(dragAndDropManager, false)
        {
            _viewModel = viewModel;
            _dragFieldFactory = dragFieldFactory;
            _elementIds = new List<int>();
        }

        public override bool CanDrop(DragAndDropZoneObject dragObject)
        {
            return IsCompatible(dragObject);
        }

        public override bool AcceptDrop(DragAndDropZoneObject dragObject)
        {
            return IsCompatible(dragObject);
        }

        public override bool CancelDrop(DragAndDropZoneObject dragObject)
        {
            // Cancelling a drop here always succeeds.
            return true;
        }

        private bool IsCompatible(DragAndDropZoneObject dragObject)
        {
            return DragAnDropManager == dragObject.Manager;
        }

        public void CreateField(IZoneElementViewModel elementViewModel)
        {
            _elementIds.Add(elementViewModel.Id);
            DragField field = _dragFieldFactory.CreateDragField(elementViewModel, _viewModel, this);
            Children.Add(field);
        }

        public void Refresh()
        {
            List<int> inactives = _viewModel.GetInactiveElements();

            // The exact type comparison leaves out subclasses of DragField as well as any other
            // children.
            List<DragField> dragField = Children.Where(x => x.GetType() == typeof(DragField)).Cast<DragField>().ToList();
            // With nothing inactive, every field is hidden. The vertical padding grows to 25 so
            // the empty zone keeps some height.
            if (inactives.Count == 0)
            {
                foreach (DragField dField in dragField)
                {
                    dField.IsVisible = false;
                }

                Padding = new Thickness(2, 25);
                return;
            }

            Padding = new Thickness(2);

            int current = 0;
            List<IZoneElementViewModel> viewModels = _viewModel.GetElements();

            // Intersect keeps the order of the inactive list and drops duplicates. For inactive
            // [5,2,9] and zone ids [2,9,4] it gives [2,9]. With three fields, the first two show
            // elements 2 and 9 and the third is hidden.
            inactives = inactives.Intersect(_elementIds).ToList();
            foreach (DragField dField in dragField)
            {
                if (current >= inactives.Count)
                {
                    dField.IsVisible = false;
                }
                else
                {
                    dField.IsVisible = true;
                    // Fields are assigned by position, so which element a field shows can change
                    // on every refresh.
                    IZoneElementViewModel viewModel = viewModels.FirstOrDefault(x => x.Id == inactives[current]);
                    dField.Update(viewModel);
                }
                current++;
            }
        }
    }
}
