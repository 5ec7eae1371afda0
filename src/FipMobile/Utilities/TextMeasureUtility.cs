/*
 * Measures text with an Android Paint object.
 */
using System.Drawing;
using System;
using Android.Graphics;
using Android.Widget;
using Android.Views;

namespace FipMobile.Utilities
{
   public static class TextMeasureUtility
   {
      public static Xamarin.Forms.Size MeasureTextSize( String text, double width, int fontSize, String fontName = null )
      {
         Paint measureLabel = new Paint();
         Rect bounds = new Rect();
         Paint paint = new Paint();
         Paint paint2 = new Paint();

         measureLabel.TextSize = (float)fontSize;
         // Sets the paint's text size to fontSize and measures the whole string. The returned size
         // is the pixel width and height of the tight bounding rectangle.
         measureLabel.GetTextBounds( text, 0, text.Length, bounds );
         return new Xamarin.Forms.Size( bounds.Width(), bounds.Height() );
      }
   }
}
