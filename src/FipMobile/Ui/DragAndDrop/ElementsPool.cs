/*
 * Lays out the pool of zone elements as one or two ElementPoolDropZones. In vertical mode a single
 * zone stacked vertically receives every element. Otherwise, elements are dealt alternately into
 * two zones placed side by side, and each zone is given half the allocated width. Refresh forwards
 * to each existing zone.
 */
using System.Collections.Generic;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Xamarin.Forms;

namespace FipMobile.Ui.DragAndDrop
{
    public class ElementsPool : StackLayout
    {
        private readonly ElementPoolDropZone _incrementPool1;
        private readonly ElementPoolDropZone _incrementPool2;

        public ElementsPool(IDestinationZoneViewModel viewModel, DragAndDropManager dragAndDropManager, DragFieldFactory dragFieldFactory, bool vertical)
        {
            _incrementPool1 = new ElementPoolDropZone(viewModel, dragAndDropManager, dragFieldFactory);
            _incrementPool1.VerticalOptions = LayoutOptions.FillAndExpand;
            Children.Add(_incrementPool1);
            List<IZoneElementViewModel> viewModels = viewModel.GetElements();

            // Used only to alternate between the two zones in the horizontal case.
            int current = 0;
            if (vertical)
            {
                foreach (IZoneElementViewModel element in viewModels)
                {
                    _incrementPool1.CreateField(element);
                }
                Orientation = StackOrientation.Vertical;
                VerticalOptions = LayoutOptions.FillAndExpand;
                // Returning early leaves _incrementPool2 null, which OnSizeAllocated and Refresh
                // both check for.
                return;
            }

            _incrementPool2 = new ElementPoolDropZone(viewModel, dragAndDropManager, dragFieldFactory);
            foreach (IZoneElementViewModel element in viewModels)
            {
                // Elements a, b, c, d, e go to pool 1 as a, c, e and to pool 2 as b, d.
                if (current % 2 == 0)
                {
                    _incrementPool1.CreateField(element);
                }
                else
                {
                    _incrementPool2.CreateField(element);
                }
                current++;
            }
            Children.Add(_incrementPool2);
            Orientation = StackOrientation.Horizontal;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (_incrementPool2 != null)
            {
                // A width of 400 gives each zone a WidthRequest of 200.
                _incrementPool1.WidthRequest = _incrementPool2.WidthRequest = width / 2;
            }
        }

        public void Refresh()
        {
            _incrementPool1.Refresh();
            _incrementPool2?.Refresh();
        }
    }
}
