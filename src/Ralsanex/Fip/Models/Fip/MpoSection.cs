/*
 * Holds per-section state for a multi-section capture: focus, magnification, offsets, capture
 * flags and the current image. The section owns its image. Assigning a different one disposes the
 * previous image, and Dispose sets the property to null, which disposes whatever image remains.
 */
using System;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Fip
{
  public class MpoSection : IDisposable
  {
    public MpoSection(int index)
    {
      Index = index;
    }

    public int Index { get; private set; }
    public int FocusLevel { get; set; }
    public FocusLikeliness FocusQuality { get; set; }
    public ICmaxDrawable Image
    {
      get { return _image; }
      set
      {
        // Reassigning the same image returns early, so the image being kept is not disposed.
        if (_image == value)
          return;
        if (_image != null)
          _image.Dispose();
        _image = value;
      }
    }
    private ICmaxDrawable _image;

    public Magnification Magnification { get; set; }
    public bool AutoFocusRequest { get; set; }
    public bool CaptureCompleted { get; set; }
    public int DeltaX { get; set; }
    public int DeltaY { get; set; }

    public void Dispose()
    {
      Image = null;
    }
  }
}
