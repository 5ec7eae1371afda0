/*
 * Draws an analysis result onto a copy of a capture image using SkiaSharp. Each visible zone gets
 * a ring around the fiber center. Defects are drawn as circles and scratches as lines, in the pass
 * or fail color of their criterion. A filled square shows the overall verdict. Micrometer sizes
 * become pixels through the result's scale. With no result, the copy or blank bitmap comes back
 * without marks.
 */
using System;
using System.Drawing;
using System.Linq;
using Ralsanex.Fip.Models;
using SkiaSharp;

namespace Ralsanex.Fip.Images
{
  /// <summary>
  /// The result marks of an analysed end-face: the zone rings around the fiber center and the imperfections
  /// found, colored by their criterion's verdict.
  /// </summary>
  public class Overlay
  {
    private readonly AnalysisSetup _analysisSetup;
    private readonly Size _imageSize;
    /// <summary>
    /// False for overlays made by FromUnpreparedAnalysisSetup; this stops zone rings from being
    /// drawn.
    /// </summary>
    private readonly bool _prepared;

    public Overlay(AnalysisSetup analysisSetup, Size imageSize)
      : this(analysisSetup, imageSize, true)
    {
    }

    private Overlay(AnalysisSetup analysisSetup, Size imageSize, bool prepared)
    {
      _analysisSetup = analysisSetup ?? throw new ArgumentNullException(nameof(analysisSetup));
      _imageSize = imageSize;
      _prepared = prepared;
    }

    /// <summary>
    /// An overlay for a setup whose zones have no size yet: only the imperfections and the verdict are drawn.
    /// </summary>
    public static Overlay FromUnpreparedAnalysisSetup(AnalysisSetup analysisSetup, Size imageSize)
    {
      return new Overlay(analysisSetup, imageSize, false);
    }

    /// <summary>
    /// A copy of the capture image with the result drawn on it.
    /// </summary>
    public DrawingImage CreateResultImage(DrawingImage captureImage, OverlayOptions options)
    {
      // With no capture bitmap, the marks go on a new bitmap of the stored image size, and it is
      // not erased here first.
      var result = captureImage.Bitmap != null
        ? captureImage.Bitmap.Copy()
        : new SKBitmap(new SKImageInfo(_imageSize.Width, _imageSize.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
      var analysis = _analysisSetup.Result;
      using (var canvas = new SKCanvas(result))
      using (var paint = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = options.LineWidth })
      {
        // Zone and imperfection marks need a positive scale. Without one, only the verdict square
        // is drawn.
        if (analysis != null && analysis.MicrometerPerPixel > 0)
        {
          var center = new SKPoint(analysis.FiberCenter.X, analysis.FiberCenter.Y);
          // For example, 0.5 µm per pixel gives 2 pixels per µm, so a 250 µm zone becomes a ring
          // with a radius of 250 pixels.
          var pixelPerMicrometer = (float)(1 / analysis.MicrometerPerPixel);
          for (var i = 0; i < _analysisSetup.Zones.Count; i++)
          {
            var zone = _analysisSetup.Zones[i];
            if (_prepared && zone.IsVisible && !double.IsInfinity(zone.ExternalDiameter))
            {
              // A zone beyond the given colors falls back to opaque white.
              paint.Color = ToColor(options.ZoneColors.Length > i ? options.ZoneColors[i] : 0xFFFFFFFF);
              canvas.DrawCircle(center, (float)zone.ExternalDiameter / 2 * pixelPerMicrometer, paint);
            }

            foreach (var criterion in zone.DefectsCriteria)
            {
              paint.Color = ToColor(criterion.Results.Pass ? options.PassColor : options.FailColor);
              foreach (var defect in criterion.Results.Imperfections)
              {
                // Defect positions are used as pixels as they are; only the size is scaled. The
                // radius is at least 2 pixels so that tiny defects stay visible.
                canvas.DrawCircle((float)defect.X, (float)defect.Y, Math.Max(2f, (float)defect.Size / 2 * pixelPerMicrometer), paint);
              }
            }

            foreach (var criterion in zone.ScratchesCriteria)
            {
              paint.Color = ToColor(criterion.Results.Pass ? options.PassColor : options.FailColor);
              foreach (var scratch in criterion.Results.Imperfections)
              {
                canvas.DrawLine((float)scratch.X, (float)scratch.Y, (float)scratch.EndX, (float)scratch.EndY, paint);
              }
            }
          }
        }

        if (analysis != null)
        {
          paint.Style = SKPaintStyle.Fill;
          paint.Color = ToColor(analysis.Pass ? options.PassColor : options.FailColor);
          // The side is a twentieth of the width, but at least 4 pixels. For example, a width of
          // 640 gives 32, and the square is set half a side in from the top-left corner.
          var side = Math.Max(4, result.Width / 20);
          canvas.DrawRect(SKRect.Create(side / 2f, side / 2f, side, side), paint);
        }
      }

      return new DrawingImage(result);
    }

    private static SKColor ToColor(uint argb)
    {
      return new SKColor(argb);
    }
  }
}
