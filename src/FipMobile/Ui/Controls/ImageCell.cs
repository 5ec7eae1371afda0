/*
 * Provides a horizontal row holding a 22-unit square image followed by a bold, light-blue value
 * label. Derived rows can bind both elements by property path through the protected constructor,
 * or set them up later through the exposed Image and ValueLabel.
 */
using Xamarin.Forms;

namespace FipMobile.Ui.Controls
{
    public class ImageCell : StackLayout
    {
        protected Image Image { get; private set; }

        protected Label ValueLabel { get; private set; }

        /// <summary>
        /// Chains to the parameterless constructor first, so Image and ValueLabel exist before
        /// their bindings are set.
        /// </summary>
        protected ImageCell(string imageBindingProperty, string valueBindingProperty) : this()
        {
            Image.SetBinding(Image.SourceProperty, imageBindingProperty);
            ValueLabel.SetBinding(Label.TextProperty, valueBindingProperty);
        }

        protected ImageCell()
        {
            Image = new Image {WidthRequest = 22, HeightRequest = 22};
            var info = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Styles.DORLEREXLightBlue,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof (Label)),
                VerticalTextAlignment = TextAlignment.Center,
                InputTransparent = true
            };
            ValueLabel = info;

            Orientation = StackOrientation.Horizontal;
            Children.Add(Image);
            Children.Add(ValueLabel);
        }
    }
}
