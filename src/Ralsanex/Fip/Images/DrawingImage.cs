using System;
using System.Drawing;
using SkiaSharp;

namespace Ralsanex.Fip.Images
{
  /// <summary>
  /// A fiber end-face image: decoded from PNG/JPEG bytes or made from a gray-scale probe buffer.
  /// </summary>
  public partial class DrawingImage : DrawingImageBase
  {
    /// <summary>
    /// Decodes an encoded image (PNG, JPEG...); empty bytes give an empty image.
    /// </summary>
    public DrawingImage(byte[] bytes)
      : base(Decode(bytes))
    {
    }

    /// <summary>
    /// Create(SKBitmap) passes a copy; this constructor is given the bitmap itself.
    /// </summary>
    public DrawingImage(SKBitmap bitmap)
      : base(bitmap)
    {
    }

    private DrawingImage(SKBitmap bitmap, GrayScaleBuffer grayScaleBuffer)
      : base(bitmap)
    {
      GrayScaleBuffer = grayScaleBuffer;
    }

    /// <summary>
    /// The gray-scale buffer the image was made from, if any.
    /// </summary>
    public GrayScaleBuffer GrayScaleBuffer { get; private set; }

    /// <summary>
    /// The image as PNG (<see cref="DrawingImageBase.GetBytes"/> gives its gray levels).
    /// </summary>
    public new byte[] GetBytes()
    {
      return GetPngBytes();
    }

    public static DrawingImage Create(byte[] bytes)
    {
      return new DrawingImage(bytes);
    }

    public static DrawingImage Create(SKBitmap bitmap)
    {
      return new DrawingImage(bitmap.Copy());
    }

    /// <summary>
    /// An image from ARGB pixel values, row after row.
    /// </summary>
    public static DrawingImage Create(int[] argbPixels, int width, int height)
    {
      // argbPixels must hold at least width × height values; e.g. -1 becomes opaque white.
      var bitmap = new SKBitmap(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul));
      var colors = new SKColor[width * height];
      for (var i = 0; i < colors.Length; i++)
      {
        colors[i] = new SKColor((uint)argbPixels[i]);
      }

      bitmap.Pixels = colors;
      return new DrawingImage(bitmap);
    }

    /// <summary>
    /// A square image from a raw gray-scale buffer (one byte a pixel).
    /// </summary>
    public static DrawingImage CreateWithGrayScale(byte[] buffer, int offset, int size)
    {
      // side is the square root rounded down; e.g. 10000 gives 100x100, and for 10001 the last
      // byte is unused.
      var side = (int)Math.Sqrt(size);
      return CreateWithGrayScale(new GrayScaleBuffer(buffer, offset, side, side));
    }

    public static DrawingImage CreateWithGrayScale(GrayScaleBuffer buffer)
    {
      return CreateWithGrayScale(buffer, true);
    }

    /// <summary>
    /// An image from a gray-scale buffer; keepBuffer tells whether the image keeps the buffer as its GrayScaleBuffer.
    /// </summary>
    public static DrawingImage CreateWithGrayScale(GrayScaleBuffer buffer, bool keepBuffer)
    {
      // A null buffer gives null, not an empty image.
      if (buffer == null)
      {
        return null;
      }

      var bitmap = new SKBitmap(new SKImageInfo(buffer.Width, buffer.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
      var pixels = new SKColor[buffer.Width * buffer.Height];
      for (var y = 0; y < buffer.Height; y++)
      {
        for (var x = 0; x < buffer.Width; x++)
        {
          var gray = buffer[x, y];
          // The same level goes on all three channels, with full alpha.
          pixels[(y * buffer.Width) + x] = new SKColor(gray, gray, gray);
        }
      }

      bitmap.Pixels = pixels;
      return new DrawingImage(bitmap, keepBuffer ? buffer : null);
    }

    /// <summary>
    /// A copy of the image resized to the given size.
    /// </summary>
    public DrawingImage Scale(Size size)
    {
      // No bitmap, or a size with no pixels, gives an empty image rather than null.
      if (Bitmap == null || size.Width <= 0 || size.Height <= 0)
      {
        return new DrawingImage((SKBitmap)null);
      }

      var info = new SKImageInfo(size.Width, size.Height, SKColorType.Bgra8888, SKAlphaType.Premul);
      // The gray-scale buffer is not carried over; it would no longer match the new size.
      return new DrawingImage(Bitmap.Resize(info, SKFilterQuality.Medium));
    }

    public DrawingImage Clone()
    {
      // The clone shares the gray-scale buffer.
      return new DrawingImage(Bitmap?.Copy(), GrayScaleBuffer);
    }

    /// <summary>
    /// A copy of the image with the watermark drawn on it.
    /// </summary>
    public DrawingImage AddWatermark()
    {
      // The covered pixels are dropped, so this mark cannot be restored.
      return AddWatermark(out var original);
    }

    /// <summary>
    /// A copy of the image with the watermark drawn on it; watermark receives the pixels that the mark covers,
    /// so that <see cref="RestoreWatermarkedImage"/> can give back the original image.
    /// </summary>
    public DrawingImage AddWatermark(out DrawingImage watermark)
    {
      watermark = null;
      if (Bitmap == null)
      {
        return Clone();
      }

      // The bottom-right corner, a fifth of the width and a tenth of the height; e.g. 500x400
      // gives 100x40 at (400,360).
      var area = GetWatermarkArea(Size);
      var covered = new SKBitmap(new SKImageInfo(area.Width, area.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
      Bitmap.ExtractSubset(covered, SKRectI.Create(area.X, area.Y, area.Width, area.Height));
      // Copied so the watermark keeps its pixels after covered is disposed.
      watermark = new DrawingImage(covered.Copy());
      covered.Dispose();

      var result = Bitmap.Copy();
      using (var canvas = new SKCanvas(result))
      using (var paint = new SKPaint { Color = new SKColor(255, 255, 255, 160), IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = Math.Max(1, area.Height / 8f) })
      {
        var rect = SKRect.Create(area.X, area.Y, area.Width, area.Height);
        // Inset by the stroke width so the stroke stays inside the area; e.g. a height of 40 gives
        // a stroke of 5.
        rect.Inflate(-paint.StrokeWidth, -paint.StrokeWidth);
        canvas.DrawRect(rect, paint);
        canvas.DrawLine(rect.Left, rect.Bottom, rect.Right, rect.Top, paint);
      }

      // The gray-scale buffer is kept and still holds the unmarked pixels.
      return new DrawingImage(result, GrayScaleBuffer);
    }

    /// <summary>
    /// A copy of the image where the watermark is replaced by the pixels it covered.
    /// </summary>
    public DrawingImage RestoreWatermarkedImage(DrawingImage watermark)
    {
      if (Bitmap == null || watermark?.Bitmap == null)
      {
        return Clone();
      }

      // The area is computed from this image's size, so the watermark must come from an image of
      // the same size.
      var area = GetWatermarkArea(Size);
      var result = Bitmap.Copy();
      using (var canvas = new SKCanvas(result))
      {
        canvas.DrawBitmap(watermark.Bitmap, area.X, area.Y);
      }

      return new DrawingImage(result, GrayScaleBuffer);
    }

    private static Rectangle GetWatermarkArea(Size size)
    {
      var width = Math.Max(1, size.Width / 5);
      var height = Math.Max(1, size.Height / 10);
      return new Rectangle(size.Width - width, size.Height - height, width, height);
    }

    private static SKBitmap Decode(byte[] bytes)
    {
      // Null or empty bytes give an empty image; bytes that do not decode throw ArgumentException.
      if (bytes == null || bytes.Length == 0)
      {
        return null;
      }

      var decoded = SKBitmap.Decode(bytes);
      if (decoded == null)
      {
        throw new ArgumentException("The bytes are not an image.", nameof(bytes));
      }

      // Every decoded image ends as Bgra8888, like the bitmaps made in this class.
      if (decoded.ColorType == SKColorType.Bgra8888)
      {
        return decoded;
      }

      var converted = decoded.Copy(SKColorType.Bgra8888);
      decoded.Dispose();
      return converted;
    }
  }
}
