/*
 * Converts 8-bit grayscale frames into opaque ARGB pixel buffers and hands them to bitmaps.
 * DrawingServiceXam owns the reusable pixel arrays and the conversion loops, then calls abstract
 * hooks. DrawingService implements those hooks with Android bitmaps: one 276 by 276 live video
 * bitmap reused for every frame, and a lazily created drawing context for captures and fiber
 * extraction. Because buffers and bitmaps are reused, each call overwrites the previous frame's
 * content.
 */
using Android.Graphics;
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Api.Measures
{
  // Abstract part used by IOS too...
  internal abstract class DrawingServiceXam : DrawingServiceBase
  {
    /// <summary>
    /// Reused capture buffer; GetMfCaptureImage locks it so that concurrent captures do not
    /// interleave their writes.
    /// </summary>
    private readonly int[] _mfPixels;
    /// <summary>
    /// Sized 276 × 276 = 76176 entries, matching the live video bitmap.
    /// </summary>
    private readonly int[] _liveVideoPixels;
    /// <summary>
    /// Maps each incoming gray index to its pixel index, and is built once in the static
    /// constructor.
    /// </summary>
    private static readonly int[] IntPixelIndexes;

    protected abstract ICmaxDrawable GetMfCaptureImageFromPixels(int[] pixels);
    protected abstract ICmaxDrawable GetLiveVideoImageFromPixels(int[] pixels);
    protected abstract object GetLiveVideoReference(int[] pixels);
    protected abstract void UpdateLiveVideoReference(int[] pixels);

    private IterationBenchMark bm = new IterationBenchMark("livevideoupdate", 20);

    protected DrawingServiceXam()
    {
      _mfPixels = new int[4915200];
      _liveVideoPixels = new int[76176];
    }

    public override ICmaxDrawable GetMfCaptureImage(byte[] imageBytes)
    {
      lock (_mfPixels)
      {
        UpdatePixels(imageBytes, _mfPixels);
        return GetMfCaptureImageFromPixels(_mfPixels);
      }
    }

    public override ICmaxDrawable GetLiveVideoImage(byte[] imageBytes)
    {
      UpdateLiveVideoPixels(imageBytes, _liveVideoPixels);
      return GetLiveVideoImageFromPixels(_liveVideoPixels);
    }
    /// <summary>
    /// The system native jpeg decoder can't be used in this context, because it can only use a bitmap as target.
    /// </summary>
    public override ICmaxDrawable GetLiveVideoImageFromJpeg(byte[] imageBytes, int imageSize, int offset)
    {
      return null;
    }

    public override object GetLiveVideoReference(byte[] imageBytes)
    {
      UpdateLiveVideoPixels(imageBytes, _liveVideoPixels);

      return GetLiveVideoReference(_liveVideoPixels);
    }

    public override void UpdateLiveVideoReference(byte[] imageBytes)
    {
      // Times the pixel conversion and the bitmap update together inside the benchmark scope.
      using (bm.Measure())
      {
        UpdateLiveVideoPixels(imageBytes, _liveVideoPixels);

        UpdateLiveVideoReference(_liveVideoPixels);
      }
    }

    public static void UpdatePixels(byte[] grays, int[] pixels)
    {
      // Requires pixels to be at least as long as grays. Each gray byte becomes an opaque pixel
      // with equal red, green and blue, so 0x40 gives 0xFF404040.
      for (int i = 0; i < grays.Length; i++)
      {
        int v = grays[i];
        pixels[i] = unchecked((int)0xff000000) + (v << 16) + (v << 8) + v;
      }
    }

    private void UpdateLiveVideoPixels(byte[] grays, int[] pixels)
    {
      // Always reads 76176 bytes, so a shorter array throws; target positions come from
      // IntPixelIndexes.
      for (int i = 0; i < 76176; i++)
      {
        int v = grays[i];
        pixels[IntPixelIndexes[i]] = unchecked((int)0xff000000) + (v << 16) + (v << 8) + v;
      }
    }

    static DrawingServiceXam()
    {
      IntPixelIndexes = new int[76176];
      int offset = 0;
      // Transposes the frame: gray index y*276+x goes to pixel x*276+y, so gray 1 (row 0, column
      // 1) lands at pixel 276.
      for (int y = 0; y < 276; y++)
      {
        for (int x = 0; x < 276; x++)
        {
          IntPixelIndexes[offset++] = y + x * 276;
        }
      }
    }

  }

  internal class DrawingService : DrawingServiceXam
  {
    private int _imageSaved = 0;
#pragma warning disable CA1416 // Validate platform compatibility
    private Bitmap _liveVideoBitmap;
#pragma warning restore CA1416 // Validate platform compatibility
    private DrawingContext _mfDrawingContext;

    /// <summary>
    /// Instanciate the live video drawable.
    /// </summary>
    public DrawingService()
    {
      _liveVideoBitmap = DrawingContext.CreateBitmap(276, 276, false);
    }

    /// <summary>
    /// Returns the same bitmap every time, so holders of the reference see later
    /// UpdateLiveVideoReference writes.
    /// </summary>
    protected override object GetLiveVideoReference(int[] pixels)
    {
      UpdateLiveVideoReference(pixels);
      return _liveVideoBitmap;
    }

    protected override void UpdateLiveVideoReference(int[] pixels)
    {
#pragma warning disable CA1416 // Validate platform compatibility
      UpdateBitmapFromPixels(pixels, _liveVideoBitmap);
#pragma warning restore CA1416 // Validate platform compatibility
    }
    
    protected override ICmaxDrawable GetMfCaptureImageFromPixels(int[] pixels)
    {
      EnsureDrawingContextValid();

      var bitmap = _mfDrawingContext.WorkingBitmap;

      // Locking the shared working bitmap keeps the pixel write and the image wrapping together.
      lock (bitmap)
      {
#pragma warning disable CA1416 // Validate platform compatibility
        UpdateBitmapFromPixels(pixels, bitmap);

        return DrawingImage.Create(bitmap).ToDrawable();
#pragma warning restore CA1416 // Validate platform compatibility
      }
    }
    private void EnsureDrawingContextValid()
    {
      // Created on first use at MfWidth by MfHeight, then shared by captures and ExtractFiber.
      if (_mfDrawingContext == null)
        _mfDrawingContext = (DrawingContext)DrawingContext.Create(new System.Drawing.Size(MfWidth, MfHeight), true);
    }

    protected override ICmaxDrawable GetLiveVideoImageFromPixels(int[] pixels)
    {
#pragma warning disable CA1416 // Validate platform compatibility
      UpdateBitmapFromPixels(pixels, _liveVideoBitmap);

      return new CmaxDrawable(DrawingImage.Create(_liveVideoBitmap));
#pragma warning restore CA1416 // Validate platform compatibility
    }

#pragma warning disable CA1416 // Validate platform compatibility
    private void UpdateBitmapFromPixels(int[] pixels, Bitmap bitmap)
    {
      // Writes the whole bitmap with a stride of one row, so pixels must hold at least width ×
      // height values.
      bitmap.SetPixels(pixels, 0, bitmap.Width, 0, 0, bitmap.Width, bitmap.Height);
    }
#pragma warning restore CA1416 // Validate platform compatibility

    protected override DrawingImage ExtractFiber(DrawingImage image, int x, int y, int w, int h)
    {
      EnsureDrawingContextValid();

      // Draws the image at the origin of the shared context, then cuts out the requested rectangle
      // from it.
      _mfDrawingContext.DrawImage(image, new System.Drawing.Point(0, 0));

      return _mfDrawingContext.ExtractImage(new System.Drawing.Rectangle(x, y, w, h));
    }
  }
}
