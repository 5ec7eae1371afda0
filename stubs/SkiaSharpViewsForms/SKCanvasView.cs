// Stand-in for SkiaSharp.Views.Forms (SKCanvasView and its event arguments), written from the program's callers, over the real SkiaSharp:
// InvalidateSurface draws the view on a real SKSurface of its size, on the main loop; a host raises touches with SendTouch.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public enum SKTouchAction
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Cancelled,
        Exited,
        WheelChanged
    }

    public enum SKTouchDeviceType
    {
        Touch,
        Mouse,
        Pen
    }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(long id, SKTouchAction type, SKPoint location, bool inContact)
        {
            Id = id;
            ActionType = type;
            Location = location;
            InContact = inContact;
        }

        public long Id { get; }
        public SKTouchAction ActionType { get; }
        public SKTouchDeviceType DeviceType { get; } = SKTouchDeviceType.Touch;
        public SKPoint Location { get; }
        public bool InContact { get; }
        public bool Handled { get; set; }
    }

    public class SKCanvasView : View
    {
        public static readonly BindableProperty IgnorePixelScalingProperty = BindableProperty.Create(nameof(IgnorePixelScaling), typeof(bool), typeof(SKCanvasView), false);
        public static readonly BindableProperty EnableTouchEventsProperty = BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        private int _drawPending;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;
        public event EventHandler<SKTouchEventArgs> Touch;

        public bool IgnorePixelScaling
        {
            get { return (bool)GetValue(IgnorePixelScalingProperty); }
            set { SetValue(IgnorePixelScalingProperty, value); }
        }

        public bool EnableTouchEvents
        {
            get { return (bool)GetValue(EnableTouchEventsProperty); }
            set { SetValue(EnableTouchEventsProperty, value); }
        }

        public SKSize CanvasSize { get; private set; }

        /// <summary>The picture of the last drawing, for a host to look at.</summary>
        public SKImage LastSnapshot { get; private set; }

        /// <summary>Asks for a new drawing; several asks before the main loop runs make one drawing.</summary>
        public void InvalidateSurface()
        {
            if (System.Threading.Interlocked.Exchange(ref _drawPending, 1) == 1)
            {
                return;
            }
            Device.BeginInvokeOnMainThread(Draw);
        }

        /// <summary>What a touch on the view does, when touch events are on.</summary>
        public void SendTouch(SKTouchEventArgs e)
        {
            if (EnableTouchEvents)
            {
                OnTouch(e);
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        protected virtual void OnTouch(SKTouchEventArgs e)
        {
            Touch?.Invoke(this, e);
        }

        private void Draw()
        {
            System.Threading.Interlocked.Exchange(ref _drawPending, 0);
            int width = (int)Math.Max(1, Width > 0 ? Width : WidthRequest);
            int height = (int)Math.Max(1, Height > 0 ? Height : HeightRequest);
            var info = new SKImageInfo(width, height);
            CanvasSize = new SKSize(width, height);
            using (SKSurface surface = SKSurface.Create(info))
            {
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                LastSnapshot?.Dispose();
                LastSnapshot = surface.Snapshot();
            }
        }
    }
}
