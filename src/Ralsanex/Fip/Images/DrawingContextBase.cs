using System;
using System.Drawing;
using SkiaSharp;

namespace Ralsanex.Fip.Images
{
  /// <summary>
  /// A working bitmap that images are drawn on and extracted from.
  /// </summary>
  public partial class DrawingContextBase : IDisposable
  {
    private readonly SKBitmap _working;

    protected DrawingContextBase(Size size, bool clear)
    {
      Size = size;
      // Premultiplied BGRA, the same format every DrawingImage bitmap is kept in.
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

    public static DrawingContextBase Create(Size size)
    {
      return Create(size, true);
    }

    /// <summary>
    /// A drawing context; the platform's own kind where the platform gives one.
    /// </summary>
    public static DrawingContextBase Create(Size size, bool clear)
    {
      DrawingContextBase context = null;
      CreatePlatformContext(size, clear, ref context);
      // Falls back to the base type when no platform part sets the context.
      return context ?? new DrawingContextBase(size, clear);
    }

    static partial void CreatePlatformContext(Size size, bool clear, ref DrawingContextBase context);

    /// <summary>
    /// The working pixels as ARGB values, row after row.
    /// </summary>
    protected int[] GetWorkingPixels()
    {
      var pixels = new int[_working.Width * _working.Height];
      var colors = _working.Pixels;
      for (var i = 0; i < colors.Length; i++)
      {
        // The double cast keeps the bits of the ARGB value; e.g. opaque white 0xFFFFFFFF becomes
        // -1.
        pixels[i] = (int)(uint)colors[i];
      }

      return pixels;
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
      // A new canvas each call, disposed at the end, so the drawing is in _working as soon as this
      // returns.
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
      // Clips to the context; e.g. (90,90,20,20) in a 100x100 context gives (90,90,10,10).
      var area = Rectangle.Intersect(rectangle, new Rectangle(Point.Empty, Size));
      var subset = new SKBitmap();
      if (area.IsEmpty || !_working.ExtractSubset(subset, SKRectI.Create(area.X, area.Y, area.Width, area.Height)))
      {
        subset.Dispose();
        // An empty area gives an image with no bitmap, never null.
        return new DrawingImage((SKBitmap)null);
      }

      // The subset shares pixels with _working, so it is copied before the subset is disposed.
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
