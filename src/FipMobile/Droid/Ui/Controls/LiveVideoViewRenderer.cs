/*
 * Renders a live-video element as an Android ImageView stretched to fill its bounds. On each
 * element property change it takes the element's current frame as an Android bitmap and posts
 * DrawImage to the main thread. DrawImage shows the bitmap and, only when the frame size differs
 * from the previous frame, tells Xamarin.Forms that the native size changed so layout is redone.
 */
using System;
using System.Drawing;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using FipMobile.UiNew.LiveVideo;
using Ralsanex.Mvvm;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

namespace FipMobile.Droid.Ui.Controls
{
    class LiveVideoViewRenderer : ViewRenderer<LiveVideoView, ImageView>
    {
        // put outside rendering :)
        Android.Graphics.Bitmap controlBitmap;
        /// <summary>
        /// Size of the previous frame; it starts as Empty, so the first frame with a non-zero size
        /// triggers a size notification.
        /// </summary>
        System.Drawing.Size _lastImageSize = System.Drawing.Size.Empty;

        public LiveVideoViewRenderer() : base(RunningDevice.Current.GetAppContext<Context>())
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<LiveVideoView> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
			{
                SetNativeControl(new ImageView(RunningDevice.Current.GetAppContext<Context>()));
                UpdateAspect();
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Element == null || Element.LiveVideoImage == null)
            {
                return;
            }

            var data = Element.LiveVideoImage;
            if (Control == null || data == null)
			{
				return;
			}

            controlBitmap = (Android.Graphics.Bitmap)data;

            // DrawImage reads the field when it runs, so if a later frame is assigned first, that
            // frame is the one shown.
            Device.BeginInvokeOnMainThread(DrawImage);
        }

        private void DrawImage()
        {
            try
            {
                Control.SetImageBitmap(controlBitmap);
                if (_lastImageSize.Width != controlBitmap.Width || _lastImageSize.Height != controlBitmap.Height)
                {
                    _lastImageSize = new System.Drawing.Size(controlBitmap.Width, controlBitmap.Height);
                    ((IVisualElementController)Element).NativeSizeChanged();
                }
            }
            catch (Exception e)
            {
                Log.LogException(this, e);
            }
        }

        private void UpdateAspect()
        {
            // FitXy stretches the frame to the view bounds and ignores its aspect ratio.
            Control.SetScaleType(ImageView.ScaleType.FitXy);
        }
    }
}
