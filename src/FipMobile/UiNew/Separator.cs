/*
 * A one-unit-high line drawn in the style's light blue colour.
 */
using FipMobile.Ui;
using Xamarin.Forms;

namespace FipMobile.UiNew
{

  internal class Separator : BoxView
  {
    public Separator()
    {
      Color = Styles.DORLEREXLightBlue;
      HeightRequest = 1;
    }
  }
}
