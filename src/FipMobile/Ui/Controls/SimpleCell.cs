/*
 * A list row with a name label and a value label side by side, each bound to a path given by the
 * subclass. The constructor is protected, so this class is only used through subclasses that
 * supply the two binding paths.
 */
using Xamarin.Forms;

namespace FipMobile.Ui.Controls
{
    public class SimpleCell : ViewCell
    {
        protected Label NameLabel { get; private set; }
        protected Label ValueLabel { get; private set; }

        protected SimpleCell(string nameBindingProperty, string valueBindingProperty)
        {
            NameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill
            };
            NameLabel.SetBinding(Label.TextProperty, nameBindingProperty);

            // FillAndExpand lets the value take the remaining width, and TailTruncation ends
            // overlong values with an ellipsis instead of wrapping them.
            ValueLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Styles.DORLEREXLightBlue, LineBreakMode = LineBreakMode.TailTruncation
            };
            ValueLabel.SetBinding(Label.TextProperty, valueBindingProperty);

            View = new StackLayout
            {
                Padding = new Thickness(5, 1, 5, 1), Orientation = StackOrientation.Horizontal,
                Children = {NameLabel, ValueLabel}
            };
        }
    }
}
