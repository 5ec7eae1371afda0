using System;
using System.Drawing;
using System.IO;
using SkiaSharp;

namespace Ralsanex.Fip.Images
{
  /// <summary>
  /// An image held as pixels (SkiaSharp bitmap), written out as PNG.
  /// </summary>
  public abstract class DrawingImageBase : IDisposable
  {
    /// <summary>
    /// The bitmap is owned from here on: Dispose releases it. Null gives an empty image, 0 by 0.
    /// </summary>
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
    /// The pixels as 8-bit gray levels, row after row (as the probe sends an image).
    /// </summary>
    public byte[] GetBytes()
    {
      // An empty image, or one already disposed, gives an empty array, not null.
      if (Bitmap == null)
      {
        return new byte[0];
      }

      var colors = Bitmap.Pixels;
      var gray = new byte[colors.Length];
      for (var i = 0; i < colors.Length; i++)
      {
        var color = colors[i];
        // Weights 299/587/114 sum to 1000, so the result stays within 0 to 255 and fits a byte;
        // e.g. pure red (255, 0, 0) gives 76245 / 1000 = 76. Alpha is not used.
        gray[i] = (byte)(((color.Red * 299) + (color.Green * 587) + (color.Blue * 114)) / 1000);
      }

      return gray;
    }

    /// <summary>
    /// The image as PNG.
    /// </summary>
    public byte[] GetPngBytes()
    {
      // An empty or disposed image gives an empty array, not an encoded empty picture.
      if (Bitmap == null)
      {
        return new byte[0];
      }

      using (var image = SKImage.FromBitmap(Bitmap))
      using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
      {
        return data.ToArray();
      }
    }

    /// <summary>
    /// A stream on the PNG bytes of the image.
    /// </summary>
    public Stream GetStream()
    {
      // Read-only: the stream cannot be written, and each call encodes the image again.
      return new MemoryStream(GetPngBytes(), false);
    }

    public virtual void Dispose()
    {
      // Marked disposed first; later calls do nothing, and Width and Height read 0 afterwards.
      if (!IsDisposed)
      {
        IsDisposed = true;
        Bitmap?.Dispose();
        Bitmap = null;
      }
    }
  }
}
