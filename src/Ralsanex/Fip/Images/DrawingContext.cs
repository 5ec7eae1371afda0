using Android.Graphics;

namespace Ralsanex.Fip.Images
{
    /// <summary>
    /// The Android drawing context: its working pixels are also given as an Android bitmap, and it makes and
    /// releases the bitmaps the views show.
    /// </summary>
    public class DrawingContext : DrawingContextBase
    {
        /// <summary>
        /// Made on first use of WorkingBitmap and released in Dispose.
        /// </summary>
        private Bitmap _workingBitmap;

        internal DrawingContext(System.Drawing.Size size, bool clear)
            : base(size, clear)
        {
        }

        /// <summary>
        /// An Android bitmap of the context's size (its pixels are the caller's to set).
        /// </summary>
        public Bitmap WorkingBitmap => _workingBitmap ?? (_workingBitmap = CreateBitmap(Size.Width, Size.Height, true));

        /// <summary>
        /// The Android bitmap holding what was drawn.
        /// </summary>
        public Bitmap GetWorkingBitmap()
        {
            var bitmap = WorkingBitmap;
            // Refills the one cached bitmap on every call. Every caller gets the same instance,
            // and the next call overwrites it, so callers must not release it.
            bitmap.SetPixels(GetWorkingPixels(), 0, Size.Width, 0, 0, Size.Width, Size.Height);
            return bitmap;
        }

        /// <summary>
        /// Decodes an encoded image (PNG, JPEG).
        /// </summary>
        public static Bitmap CreateBitmap(byte[] bytes, bool mutable)
        {
            return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, new BitmapFactory.Options { InMutable = mutable });
        }

        public static Bitmap CreateBitmap(int width, int height, bool mutable)
        {
            return Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
        }

        public static Bitmap CreateScaledBitmap(int width, int height, bool filter, Bitmap source)
        {
            return Bitmap.CreateScaledBitmap(source, width, height, filter);
        }

        public static void ReleaseBitmap(Bitmap bitmap)
        {
            // Null is allowed and does nothing.
            bitmap?.Dispose();
        }

        public override void Dispose()
        {
            ReleaseBitmap(_workingBitmap);
            // Cleared so that a later Dispose finds nothing left to release.
            _workingBitmap = null;
            base.Dispose();
        }
    }
}
