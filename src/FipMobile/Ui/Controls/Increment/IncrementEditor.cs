/*
 * Shows editors for the properties of the currently selected increment, or a gray placeholder when
 * none is selected. Each rebuild calls Leave on the old IncrementPropertyView instances, clears
 * the children, creates one view per property and then calls Enter on each. Refresh rebuilds in
 * both cases but sets focus only when the selection has changed. A vertical editor lists
 * properties in one column; a wide one splits them across two horizontal rows.
 */
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.Increment
{
    public class IncrementEditor : StackLayout
    {
        private readonly IncrementsViewModel _viewModel;
        private readonly bool _isWide;
        private readonly List<IncrementPropertyView> _incrementPropertyViews;

        private IncrementViewModel _selectedIncrement;

        public IncrementEditor(IncrementsViewModel viewModel, bool vertical)
        {
            _viewModel = viewModel;
            // The constructor flag means vertical, so it is inverted here, and wide editors stack
            // horizontally.
            _isWide = !vertical;
            _incrementPropertyViews = new List<IncrementPropertyView>();
            DisplayEditor(false);

            Orientation = _isWide ? StackOrientation.Horizontal : StackOrientation.Vertical;
        }

        public void Refresh()
        {
            var increment = _viewModel.GetSelectedIncrement();
            // Reference comparison: the same increment object is rebuilt without focus, while a
            // different one is rebuilt and focus goes to its first property.
            if (_selectedIncrement == increment)
            {
                DisplayEditor(false);
                return;
            }

            DisplayEditor(true);
        }

        private void DisplayEditor(bool setFocus)
        {
            // Leave detaches the handlers, so discarded views stop reacting to their view models.
            foreach (var incrementPropertyView in _incrementPropertyViews)
                incrementPropertyView.Leave();

            _incrementPropertyViews.Clear();

            Children.Clear();
            _selectedIncrement = _viewModel.GetSelectedIncrement();

            if (_selectedIncrement == null)
            {
                Children.Add(new Label { Text = FipResources.Get("IncrementUnSelected"), TextColor = Color.Gray, HorizontalOptions = LayoutOptions.CenterAndExpand });
                return;
            }

            var items = _selectedIncrement.Properties;
            var list = CreateList(items, !_isWide);
            Children.Add(list);

            // SetFocus is called only when at least one property view exists.
            if (setFocus && _incrementPropertyViews.Count > 0)
                _incrementPropertyViews[0].SetFocus();
        }

        private View CreateList(List<IncrementPropertyViewModel> items, bool vertical)
        {
            var mainStack = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };

            if (vertical)
            {
                foreach (var item in items)
                    mainStack.Children.Add(CreateProperty(item));
            }
            else
            {
                var total = items.Count;
                // The first row gets the larger half: 5 items give 2 + 1 = 3, so items 0 to 2 go
                // on top and 3 to 4 below; 4 items give 2 and 2; 0 items give two empty rows.
                var anotherHalf = total / 2 + (total % 2);

                var stack1 = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
                for (int i = 0; i < anotherHalf; i++)
                    stack1.Children.Add(CreateProperty(items[i]));

                var stack2 = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
                for (int i = anotherHalf; i < items.Count; i++)
                    stack2.Children.Add(CreateProperty(items[i]));

                mainStack.Children.Add(stack1);
                mainStack.Children.Add(stack2);
            }

            // Enter runs only after every view exists, because CreateProperty added each one to
            // _incrementPropertyViews as it was built.
            foreach (var incrementPropertyView in _incrementPropertyViews)
                incrementPropertyView.Enter();

            return mainStack;
        }

        private IncrementPropertyView CreateProperty(IncrementPropertyViewModel property)
        {
            var result = new IncrementPropertyView(property);
            _incrementPropertyViews.Add(result);
            return result;
        }
    }
}
