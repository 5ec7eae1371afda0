/*
 * Builds one list row for ModalPicker: the row content fills the cell, and a small check image
 * sits at the right edge, visible only while the bound wrapper's IsSelected is true. The default
 * content is a label that shows the wrapper's Content as text, and the Content property swaps what
 * is hosted.
 */
using FipMobile.ViewModels.Ui;
using Xamarin.Forms;

namespace FipMobile.Ui
{
    internal class ModalPickerItemView : ViewCell
    {
        private ContentView _value;

        public View Content
        {
            get { return _value.Content; }
            set { _value.Content = value; }
        }

        public ModalPickerItemView()
        {
            _value = new ContentView();

            var checkButton = new Image
                               {
                                   HeightRequest = 15,
                                   WidthRequest = 15,
                                   Source = "ListCheck"
                               };
            checkButton.SetBinding(VisualElement.IsVisibleProperty, ModalPickerItemViewModel.IsSelectedPropertyName);

            var outterLayout = new AbsoluteLayout
                               {
                                   Padding = new Thickness(10)
                               };

            // Proportional bounds (0, 0, 1, 1) make the content fill the whole cell.
            outterLayout.Children.Add(_value, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            // Proportional x 0.98 and y 0.5 place the auto-sized check near the right edge,
            // centred vertically.
            outterLayout.Children.Add(checkButton, new Rectangle(1 - 0.02f, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);

            View = outterLayout;

            Content = CreateContent();
        }

        private View CreateContent()
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
            };

            label.SetBinding(Label.TextProperty,
                             ModalPickerItemViewModel.ContentPropertyName,
                             BindingMode.OneWay,
                             converter: new Converters.ObjectToStringConverter());

            return label;
        }
    }
}
