/*
 * Builds and maintains the list of draggable fields shown in a destination zone. The constructor
 * registers the zone with the factory, adds a description label and creates one DragField per
 * element from the view model. Refresh later rebinds those same fields, in child order, to the
 * currently active element ids and hides the rest, showing the description only when nothing is
 * active. Drop checks accept only drag objects created with this zone's own manager instance.
 */
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Xamarin.Forms;

namespace FipMobile.Ui.DragAndDrop
{
    public abstract class ActiveDropZone : DropZone
    {
        private readonly IDestinationZoneViewModel _viewModel;
        private readonly DragFieldFactory _dragFieldFactory;
        private readonly Label _zoneDescription;

        protected ActiveDropZone(IDestinationZoneViewModel viewModel, DragAndDropManager dragAndDropManager, DragFieldFactory dragFieldFactory) : base(dragAndDropManager, true)
        {
            _viewModel = viewModel;
            _dragFieldFactory = dragFieldFactory;
            _dragFieldFactory.SetActiveDropZone(this);

            _zoneDescription = new Label()
                               {
                                   FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                   Text = viewModel.ZoneDescription,
                                   TextColor = Color.Silver,
                                   HorizontalOptions = LayoutOptions.Center,
                                   VerticalOptions = LayoutOptions.Center,
                                   HorizontalTextAlignment = TextAlignment.Center
                               };
            Children.Add(_zoneDescription);

            // Fields are created once, one per element known at construction; Refresh never adds
            // or removes children, so no more elements than this can be shown later.
            var zones = _viewModel.GetElements();

            foreach (var zone in zones)
            {
                DragField dragField = _dragFieldFactory.CreateDragField(zone, _viewModel, this);

                Children.Add(dragField);
            }
        }

        public virtual void Refresh()
        {
            var actives = _viewModel.GetActiveElements();

            // Exact type match, so the description label and any DragField subclass are left out.
            List<DragField> views = Children.Where(x => x.GetType() == typeof (DragField)).Cast<DragField>().ToList();

            if (actives.Count == 0)
            {
                foreach (DragField dragField in views)
                {
                    dragField.IsVisible = false;
                }

                _zoneDescription.IsVisible = true;
                return;
            }

            _zoneDescription.IsVisible = false;

            // The field at position i shows the element whose id is actives[i]: with three fields
            // and actives [7, 2], the first field shows element 7, the second element 2, and the
            // third is hidden.
            int current = 0;
            var zones = _viewModel.GetElements();
            foreach (DragField drag in views)
            {
                if (current >= actives.Count)
                {
                    drag.IsVisible = false;
                }
                else
                {
                    var cell = zones.FirstOrDefault(x => x.Id == actives[current]);
                    if (cell != null)
                    {
                        drag.IsVisible = true;
                        drag.Update(cell);
                    }
                    else
                    {
                        // Hidden when the active id matches no element.
                        drag.IsVisible = false;
                    }
                }

                current++;
            }
        }

        public virtual void Reorder()
        {
            Refresh();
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
            return !IsCompatible(dragObject);
        }

        private bool IsCompatible(DragAndDropZoneObject dragObject)
        {
            // Identity comparison, not equality: objects made with another manager instance are
            // rejected.
            return ReferenceEquals(DragAnDropManager, dragObject.Manager);
        }
    }
}
