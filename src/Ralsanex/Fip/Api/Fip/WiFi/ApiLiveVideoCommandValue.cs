/*
 * Holds the latest live-video frame from a WiFi probe and exposes it as drawables. SetRawImage
 * stores the bytes, counts a new frame and signals the live-video event. GetImage rebuilds its
 * cached drawable only when a new frame has arrived. GetLiveImage returns a refreshable reference
 * whose refresh callback waits on that event and then updates the native reference. Dispose marks
 * the object disposed and closes the event.
 */
using System;
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.WiFi;

namespace Ralsanex.Fip.Api.Fip.WiFi
{
    internal class ApiLiveVideoCommandValue : LiveVideoCommandValue, IDisposable
    {
        /// <summary>
        /// Number of frames received since the last rebuild or refresh; reset to 0 when a frame is
        /// consumed.
        /// </summary>
        private int _newImage;
        private ICmaxDrawable _liveVideoDrawable;
        private System.Threading.AutoResetEvent _liveVideoEvent;
        private bool _disposed;

        public ICmaxDrawable GetImage()
        {
            if (Image == null)
                return null;

            byte[] imageBytes;
            int imageOffset;
            int imageSize;
            bool raw;

            // The fields are copied under SyncRoot so the bytes, offset, size and raw flag all
            // describe the same frame.
            lock (SyncRoot)
            {
                imageBytes = Image;
                imageOffset = ImageOffset;
                imageSize = ImageSize;
                raw = Raw;
            }

            if (_newImage > 0)
            {
                _newImage = 0;

                // Raw frames use the raw path. Other frames are decoded as JPEG using the stored
                // size and offset.
                if (raw)
                    _liveVideoDrawable = DrawingServiceBase.Current.GetLiveVideoImage(imageBytes);
                else
                    _liveVideoDrawable = DrawingServiceBase.Current.GetLiveVideoImageFromJpeg(imageBytes, imageSize, imageOffset);
            }

            // When no new frame has arrived, the cached drawable is returned without decoding
            // again; this is null before the first rebuild.
            return _liveVideoDrawable;
        }

        public IRefreshableReference GetLiveImage()
        {
            if (Image == null || _disposed)
                return null;

            return new LiveVideoDrawable(DrawingServiceBase.Current.GetLiveVideoReference(Image), UpdateNativeImage);
        }

        /// <summary>
        /// Returns false if the object is disposed or no frame arrives within timeout milliseconds,
        /// and true after the native reference is updated.
        /// </summary>
        private bool UpdateNativeImage(int timeout)
        {
            if (_disposed)
                return false;

            if (!GetLiveVideoWaitHandle().WaitOne(timeout))
                return false;

            if (_newImage > 0)
                _newImage = 0;

            lock (this)
            {
                DrawingServiceBase.Current.UpdateLiveVideoReference(Image);
            }

            return true;
        }

        public override void SetRawImage(byte[] imageBytes, int imageSize)
        {
            lock (this)
            {
                base.SetRawImage(imageBytes, imageSize);
            }

            _newImage++;
            // The event exists only once a refresh has asked for it, so frames that arrive earlier
            // are not signalled.
            if (_liveVideoEvent != null)
                _liveVideoEvent.Set();
        }

        private System.Threading.WaitHandle GetLiveVideoWaitHandle()
        {
            // Created lazily. As an AutoResetEvent, each Set releases a single wait.
            if (_liveVideoEvent == null)
                _liveVideoEvent = new System.Threading.AutoResetEvent(false);

            return _liveVideoEvent;
        }

        public void Dispose()
        {
            _disposed = true;
            if (_liveVideoEvent != null)
            {
                _liveVideoEvent.Close();
                _liveVideoEvent = null;
            }
        }
    }
}
