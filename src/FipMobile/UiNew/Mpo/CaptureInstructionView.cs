/*
 * A centred horizontal row with one small, centred label whose text is bound to the Instructions
 * property of whatever binding context this view inherits. No context is set here, so the label
 * shows nothing until a parent supplies one with that property.
 */
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
    public class CaptureInstructionView : StackLayout
    {
        public CaptureInstructionView()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.CenterAndExpand;
            VerticalOptions = LayoutOptions.CenterAndExpand;
            
            var instructionsText = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 10),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            
            instructionsText.SetBinding(Label.TextProperty, "Instructions");
            
            Children.Add(instructionsText);
        }
    }
}
