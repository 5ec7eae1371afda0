using System;
using System.Drawing;
using SkiaSharp;

namespace Ralsanex.Fip.Images
{
    /// <summary>
    /// A working bitmap that images are drawn on and extracted from.
    /// </summary>
    public class DrawingContextBase : IDisposable
    {
        private readonly SKBitmap _working;

        protected DrawingContextBase(Size size, bool clear)
        {
            Size = size;
            _working = new SKBitmap(new SKImageInfo(size.Width, size.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
            if (clear)
            {
                _working.Erase(SKColors.Black);
            }
        }

        public Size Size { get; }

        /// <summary>
        /// A copy of what was drawn.
        /// </summary>
        public DrawingImage Working => new DrawingImage(_working.Copy());

        protected SKBitmap WorkingSkBitmap => _working;

        public static DrawingContextBase Create(Size size)
        {
            return Create(size, true);
        }

        public static DrawingContextBase Create(Size size, bool clear)
        {
            return new DrawingContextBase(size, clear);
        }

        public void DrawImage(DrawingImage image, Point position)
        {
            DrawImage(image, position, false);
        }

        /// <summary>
        /// Draws an image at a position; clear first fills the context with black.
        /// </summary>
        public void DrawImage(DrawingImage image, Point position, bool clear)
        {
            using (var canvas = new SKCanvas(_working))
            {
                if (clear)
                {
                    canvas.Clear(SKColors.Black);
                }

                if (image?.Bitmap != null)
                {
                    canvas.DrawBitmap(image.Bitmap, position.X, position.Y);
                }
            }
        }

        /// <summary>
        /// A copy of a part of the working bitmap.
        /// </summary>
        public DrawingImage ExtractImage(Rectangle rectangle)
        {
            var area = Rectangle.Intersect(rectangle, new Rectangle(Point.Empty, Size));
            var subset = new SKBitmap();
            if (area.IsEmpty || !_working.ExtractSubset(subset, SKRectI.Create(area.X, area.Y, area.Width, area.Height)))
            {
                subset.Dispose();
                return new DrawingImage((SKBitmap)null);
            }

            var copy = subset.Copy();
            subset.Dispose();
            return new DrawingImage(copy);
        }

        public virtual void Dispose()
        {
            _working.Dispose();
        }
    }
}
