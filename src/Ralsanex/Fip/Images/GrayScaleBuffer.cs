using System;
using System.Drawing;

namespace Ralsanex.Fip.Images
{
  /// <summary>
  /// An 8-bit gray-scale pixel buffer, one byte a pixel, row after row.
  /// </summary>
  public class GrayScaleBuffer
  {
    public GrayScaleBuffer(byte[] buffer, int width, int height)
      : this(buffer, 0, width, height)
    {
    }

    public GrayScaleBuffer(byte[] buffer, int offset, int width, int height)
    {
      // A null buffer is rejected here, so the indexer and ExtractBuffer never need to check it.
      if (buffer == null)
      {
        throw new ArgumentNullException(nameof(buffer));
      }

      // Every pixel must lie inside the array, from Offset on; e.g. a 4 x 3 image at offset 10
      // needs at least 22 bytes. Width or height 0 is allowed.
      if (width < 0 || height < 0 || offset < 0 || offset + (width * height) > buffer.Length)
      {
        throw new ArgumentOutOfRangeException(nameof(buffer), "The buffer is smaller than the image.");
      }

      Buffer = buffer;
      Offset = offset;
      Width = width;
      Height = height;
    }

    public string Name { get; set; }

    public byte[] Buffer { get; }

    public int Offset { get; }

    public int Width { get; }

    public int Height { get; }

    /// <summary>
    /// Gray level of one pixel.
    /// </summary>
    public byte this[int x, int y] => Buffer[Offset + (y * Width) + x];

    /// <summary>
    /// Makes the buffer ready to be read again after its bytes were refilled.
    /// </summary>
    public virtual void Rewind()
    {
    }

    /// <summary>
    /// Copies a part of the buffer; the part is clipped to the image.
    /// </summary>
    public GrayScaleBuffer ExtractBuffer(Rectangle rectangle)
    {
      // Clipping keeps every row copy inside the source. A rectangle wholly outside the image
      // intersects to empty, so the loop does not run and the result is a 0 by 0 buffer.
      var area = Rectangle.Intersect(rectangle, new Rectangle(0, 0, Width, Height));
      var result = new byte[area.Width * area.Height];
      for (var y = 0; y < area.Height; y++)
      {
        // Source rows are Width apart, the copied rows area.Width apart.
        Array.Copy(Buffer, Offset + ((area.Y + y) * Width) + area.X, result, y * area.Width, area.Width);
      }

      return new GrayScaleBuffer(result, area.Width, area.Height) { Name = Name };
    }
  }
}
