using Android.Graphics;

namespace Ralsanex.Fip.Images
{
    /// <summary>
    /// Android part of <see cref="DrawingImage"/>: images from Android bitmaps.
    /// </summary>
    public partial class DrawingImage
    {
        /// <summary>
        /// A copy of the pixels of an Android bitmap.
        /// </summary>
        public static DrawingImage Create(Bitmap bitmap)
        {
            // GetPixels gives ARGB ints row after row, which is the layout Create(int[], ...)
            // reads.
            var pixels = new int[bitmap.Width * bitmap.Height];
            bitmap.GetPixels(pixels, 0, bitmap.Width, 0, 0, bitmap.Width, bitmap.Height);
            return Create(pixels, bitmap.Width, bitmap.Height);
        }
    }
}
