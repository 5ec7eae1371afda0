using System;
using System.Drawing;
using System.IO;
using SkiaSharp;

namespace Ralsanex.Fip.Images
{
    /// <summary>
    /// An image held as pixels (SkiaSharp bitmap), written out as PNG or JPEG.
    /// </summary>
    public abstract class DrawingImageBase : IDisposable
    {
        protected DrawingImageBase(SKBitmap bitmap)
        {
            Bitmap = bitmap;
        }

        /// <summary>
        /// The pixels; null for an empty image.
        /// </summary>
        public SKBitmap Bitmap { get; private set; }

        public int Width => Bitmap?.Width ?? 0;

        public int Height => Bitmap?.Height ?? 0;

        public Size Size => new Size(Width, Height);

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// The image as PNG.
        /// </summary>
        public byte[] GetBytes()
        {
            return GetBytes(SKEncodedImageFormat.Png, 100);
        }

        /// <summary>
        /// The image encoded in the given format (PNG or JPEG).
        /// </summary>
        public byte[] GetBytes(SKEncodedImageFormat format, int quality)
        {
            if (Bitmap == null)
            {
                return new byte[0];
            }

            using (var image = SKImage.FromBitmap(Bitmap))
            using (var data = image.Encode(format, quality))
            {
                return data.ToArray();
            }
        }

        /// <summary>
        /// The image as JPEG.
        /// </summary>
        public byte[] GetJpegBytes(int quality = 90)
        {
            return GetBytes(SKEncodedImageFormat.Jpeg, quality);
        }

        /// <summary>
        /// A stream on the PNG bytes of the image.
        /// </summary>
        public Stream GetStream()
        {
            return new MemoryStream(GetBytes(), false);
        }

        public virtual void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                Bitmap?.Dispose();
                Bitmap = null;
            }
        }
    }
}
