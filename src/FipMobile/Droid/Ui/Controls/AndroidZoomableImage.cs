/*
 * A touch-driven pan-and-zoom image view. RefreshControl takes the image from a MeasureImageView,
 * decodes it into a BitmapDrawable whose bounds match the view size, and posts a repaint to the
 * main thread. Touch events go to a Fingers helper that tracks pinch scale and drag offsets;
 * OnDraw reads these, updates the accumulated scale (kept between 1 and 3) and position, clamps
 * the position so the scaled image still covers the view, and draws through ApplyOnCanvas. A
 * single click is forwarded to the image control and a double click resets the zoom. _imageLock is
 * taken around drawable replacement, disposal, touch handling and drawing.
 */
using System;
using Ralsanex.Mvvm;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using FipMobile.Droid.Ui.Touch;
using FipMobile.Ui.Controls;
using Ralsanex.Fip.Images;
using Xamarin.Forms;
using View = Android.Views.View;

namespace FipMobile.Droid.Ui.Controls
{
    class AndroidZoomableImage : View
    {
        /// <summary>
        /// Upper zoom bound; OnDraw enforces the lower bound of 1.
        /// </summary>
        private const float _maxScale = 3f;
        /// <summary>
        /// Translation applied before scaling in ApplyOnCanvas; OnDraw keeps it at or below 0 and
        /// no smaller than the view size minus the scaled image size.
        /// </summary>
        private float _posX;
        private float _posY;
        /// <summary>
        /// Cumulative zoom; a value of 1 forces the position back to the origin.
        /// </summary>
        private float _scaleFactor;
        private MeasureImageView _imageControl;
        private Fingers _fingers;
        /// <summary>
        /// Drawable bounds, set to the view size in RefreshImageDimensions, so at scale 1 the image
        /// is stretched to fill the view.
        /// </summary>
        private int _imageWidth;
        private int _imageHeight;
        private readonly object _imageLock;
        private Drawable _image;
        /// <summary>
        /// Image last loaded, compared with == so that an unchanged image is not decoded again.
        /// </summary>
        private DrawingImage _lastImage;

        public AndroidZoomableImage(Context context) : base (context, null, 0)
        {
            _imageLock = new object();
            _posX = _posY = 0f;
            _scaleFactor = 1f;
            _fingers = new Fingers();
            _fingers.Click += FingersOnClick;
            _fingers.DoubleClick += FingersOnDoubleClick;
        }

        /// <summary>
        /// Set at the end of Dispose so that a repaint already posted to the main thread does
        /// nothing.
        /// </summary>
        public bool Disposed
        {
            get;
            set;
        }

        public void RefreshControl(MeasureImageView imageControl)
        {
            _imageControl = imageControl;
            if (_imageControl != null)
            {
                var currentImage = _imageControl.Image;
                // The same image means nothing is reloaded or redrawn.
                if (_lastImage == currentImage)
                {
                    return;
                }
                _lastImage = currentImage;
            }
            else
            {
                _lastImage = null;
            }

            // The old drawable is freed before decoding; when the image is null, _image stays null
            // and ApplyOnCanvas draws nothing.
            DisposeImage();
            SetImage(_lastImage);
            Device.BeginInvokeOnMainThread(() => {
                try
                {
                    if (Disposed)
                    {
                        return;
                    }
                    Invalidate();
                }
                catch (Exception e)
                {
                    Log.LogException(this, e);
                }
            });
        }

        private void SetImage(DrawingImage image)
        {
            if (image == null)
            {
                return;
            }
            // The stream is disposed right after decoding. A decode failure is logged and leaves
            // _image null, because DisposeImage has already cleared it.
            lock (_imageLock)
            {
                try
                {
                    using (var stream = image.GetStream())
                    {
                        _image = new BitmapDrawable(Resources, stream);
                    }
                    // Before layout the dimensions are left unchanged; OnSizeChanged sets them
                    // later.
                    RefreshImageDimensions();
                }
                catch (Exception e)
                {
                    Log.LogException(this, e);
                }
            }
        }

        private void DisposeImage()
        {
            lock (_imageLock)
            {
                if (_image != null)
                {
                    _image.Dispose();
                    _image = null;
                }
            }
        }

        /// <summary>
        /// Fingers is detached under the lock, so a touch handled after disposal sees null and
        /// returns false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (_fingers != null)
            {
                lock (_imageLock)
                {
                    _fingers.Click -= FingersOnClick;
                    _fingers.DoubleClick -= FingersOnDoubleClick;
                    _fingers = null;
                }
            }
            DisposeImage();
            this.Disposed = true;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // Keeps the drawable bounds equal to the new view size.
            RefreshImageDimensions();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            lock (_imageLock)
            {
                if (_fingers == null)
                {
                    return false;
                }
                // The mask strips the pointer-index bits, so multi-touch actions compare equal to
                // their base action.
                var action = e.Action & MotionEventActions.Mask;
                switch (action)
                {
                    case MotionEventActions.Move:
                        _fingers.FingersMove(e, _scaleFactor);
                        if (_fingers.IsDirty)
                        {
                            Invalidate();
                        }
                        break;
                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        _fingers.Cancel(true);
                        break;
                    case MotionEventActions.PointerUp:
                        // Pointer index taken from the action bits, so Fingers can drop only the
                        // finger that lifted.
                        int pointerIndex = ((int)e.Action & (int)MotionEventActions.PointerIdMask) >> (int)MotionEventActions.PointerIdShift;
                        _fingers.FingerUp(pointerIndex);
                        break;
                }
                // Returns true for every action, including Down, so Android keeps sending the rest
                // of the gesture to this view.
                return true;
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            try
            {
                base.OnDraw(canvas);
                // A pinch takes precedence over a drag in the same frame.
                if (_fingers.ScaleChanged)
                {
                    var scale = _fingers.Scale;
                    var desiredScale = _scaleFactor*scale;
                    // Zooming out below 1 snaps back to the unzoomed state at the origin.
                    if (desiredScale < 1f)
                    {
                        // no point in scaling more
                        _scaleFactor = 1f;
                        _posX = _posY = 0f;
                        ApplyOnCanvas(canvas);
                        return;
                    }
                    // Clamp example: with factor 2 and pinch 2, desired 4 exceeds 3, so the factor
                    // becomes 3 and scale becomes 1.5; the position shift below then uses the
                    // increment that was actually applied.
                    if (desiredScale > _maxScale)
                    {
                        scale = _maxScale/_scaleFactor;
                        _scaleFactor = _maxScale; 
                    }
                    else
                    {
                        _scaleFactor = desiredScale;
                    }

                    // The pinch centre is in screen coordinates; subtracting the view's screen
                    // location gives view-local distances, capped at Width and Height.
                    var location = new int[2];
                    GetLocationOnScreen(location);

                    var distanceX = Math.Min(_fingers.XScaleCenter - location[0], Width);
                    var distanceY = Math.Min(_fingers.YScaleCenter - location[1], Height);
                    // Shifts the position along the direction from the view origin to the pinch
                    // centre, by how much the view size grows under this increment. With Width and
                    // Height 100, scale 1.5 and centre (30,40): distanceD 50, growth 50, moveX 0.6
                    // × 50 = 30, moveY 0.8 × 50 = 40.
                    var distanceD = (float) Math.Sqrt(distanceX*distanceX + distanceY*distanceY);
                    // avoid div by zero:
                    if (Math.Abs(distanceD) < float.Epsilon)
                    {
                        distanceD = 1f;
                    }
                    float moveX = (distanceX/distanceD)*(scale*Width - Width);
                    float moveY = (distanceY/distanceD)*(scale*Height - Height);

                    _posX -= moveX;
                    _posY -= moveY;
                }
                else if (_fingers.OffsetChanged)
                {
                    // A drag adds the finger offsets directly to the position.
                    _posX += _fingers.XOffset;
                    _posY += _fingers.YOffset;
                }

                // At scale 1, any pan is discarded.
                if (Math.Abs(_scaleFactor - 1f) < float.Epsilon)
                {
                    // reset
                    _posX = _posY = 0f;
                    ApplyOnCanvas(canvas);
                    return;
                }

                var x = _imageWidth*_scaleFactor;
                var y = _imageHeight*_scaleFactor;
                // Keeps the scaled image covering the view: with Width 100, _imageWidth 100 and
                // factor 2, x is 200 and _posX stays within −100 to 0.
                _posX = Math.Max(Math.Min(0f, _posX), Width - x);
                _posY = Math.Max(Math.Min(0f, _posY), Height - y);

                ApplyOnCanvas(canvas);
            }
            catch (Exception e)
            {
                Log.LogException(this, e);
            }
        }

        /// <summary>
        /// Translating before scaling keeps _posX and _posY in screen pixels while the image scales
        /// about its own origin. Save and Restore limit the transform to this draw. SetNotDirty
        /// marks the gesture state as drawn.
        /// </summary>
        private void ApplyOnCanvas(Canvas canvas)
        {
            lock (_imageLock)
            {
                if (_image == null)
                {
                    return;
                }
                try
                {
                    canvas.Save();
                    canvas.Translate(_posX, _posY);
                    canvas.Scale(_scaleFactor, _scaleFactor);
                    _image.SetBounds(0, 0, _imageWidth, _imageHeight);
                    _image.Draw(canvas);
                    _fingers.SetNotDirty();
                    canvas.Restore();
                }
                catch (Exception e)
                {
                    Log.LogException(this, e);
                }
            }
        }

        private void RefreshImageDimensions()
        {
            // Skipped before layout, so the bounds are never set to zero.
            if (Width <= 0 || Height <= 0)
            {
                return;
            }
            _imageWidth = Width;
            _imageHeight = Height;
        }

        /// <summary>
        /// Resets to the unzoomed state and posts the repaint to the main thread.
        /// </summary>
        private void FingersOnDoubleClick(object sender, EventArgs eventArgs)
        {
            // reset zoom
            _posX = _posY = 0f;
            _scaleFactor = 1;
            Device.BeginInvokeOnMainThread(Invalidate);
        }

        /// <summary>
        /// Forwards the click to the image control on the main thread; the null check runs there,
        /// because RefreshControl(null) can clear the control.
        /// </summary>
        private void FingersOnClick(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(() =>
                                           {
                                               if (_imageControl != null)
                                               {
                                                   _imageControl.ImageClick();
                                               }
                                           });
        }
    }
}
