/*
 * Forwards text size measurement to the Android TextMeasureUtility implementation.
 */
using System.Drawing;

namespace FipMobile.Utilities
{
  public static class TextMeasure
  {
    public static Xamarin.Forms.Size MeasureTextSize( string text, double width, int fontSize, string fontName = null )
    {
      return TextMeasureUtility.MeasureTextSize( text, width, fontSize, fontName );
    }
  }
}
