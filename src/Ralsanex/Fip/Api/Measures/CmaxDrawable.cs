/*
 * Wraps images behind ICmaxDrawable in three ways. CmaxDrawable holds an image it is given.
 * CmaxDrawableLambda builds its image from a factory on first use and caches it. LiveVideoDrawable
 * carries a native image with a callback that refreshes it.
 */
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models.Tests;
using System;

namespace Ralsanex.Fip.Api.Measures
{
  internal class CmaxDrawable : ICmaxDrawable
  {
    private DrawingImage _image;

    public CmaxDrawable(DrawingImage image)
    {
      _image = image;
    }

    public DrawingImage Image => _image;

    public virtual void Dispose()
    {
      // Nulling the field after disposal makes repeated Dispose calls harmless and makes Image
      // return null afterwards.
      if (_image != null)
      {
        _image.Dispose();
        _image = null;
      }
    }

    public void Preload() { }
  }


  internal class LiveVideoDrawable : IRefreshableReference
  {
    private readonly RefreshDelegate _refreshDelegate;
    public LiveVideoDrawable(object nativeImage, RefreshDelegate refreshDelegate)
    {
      Reference = nativeImage;
      _refreshDelegate = refreshDelegate;
    }

    public object Reference { get; private set; }

    public bool Refresh(int timeout)
    {
      return _refreshDelegate(timeout);
    }

    /// <summary>
    /// Delegate used to refresh the current drawable.
    /// </summary>
    /// <param name="timeout">Timeout for the refresh operation. (in millisecond)</param>
    /// <returns>true if the refresh has succeed.</returns>
    internal delegate bool RefreshDelegate(int timeout);
  }

  internal class CmaxDrawableLambda : ICmaxDrawable
  {
    private Func<DrawingImage> _getImage;
    private DrawingImage _image;

    public CmaxDrawableLambda(Func<DrawingImage> getImage)
    {
      _getImage = getImage;
    }

    public DrawingImage Image => GetImage();

    public void Dispose()
    {
      // Clearing the factory first stops a later Image read from rebuilding the image, so it
      // returns null.
      _getImage = null;
      DisposeImage();
    }

    /// <summary>
    /// Keeps the factory, so the next Image or Preload call builds a fresh image.
    /// </summary>
    public void DisposeImage()
    {
      if (_image != null)
      {
        _image.Dispose();
        _image = null;
      }
    }

    public void Preload()
    {
      GetImage();
    }

    private DrawingImage GetImage()
    {
      // Builds only when nothing is cached and a factory remains; otherwise returns the cached
      // image, or null.
      if (_image == null && _getImage != null)
        _image = _getImage();
      return _image;
    }
  }
}
