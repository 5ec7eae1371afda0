/*
 * Shows a FiberImage's Source in a native ImageView stretched to its bounds. Whenever an element
 * is attached or its Source property changes, a redraw is queued on the main thread. The redraw
 * converts the source to a drawing image and paints it at the origin into a DrawingContext kept on
 * the element. It then hands that context's working bitmap to the ImageView. Exceptions are logged
 * and leave the shown bitmap as it was.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FipMobile.UiNew.Mpo;

namespace FipMobile.Droid.Ui.Renderers
{
    public class FiberImageRenderer : ViewRenderer<FiberImage, ImageView>
    {
        public FiberImageRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Set by Dispose so that redraws already queued on the main thread return without touching
        /// the view.
        /// </summary>
        private bool disposed;

        protected override void Dispose(bool disposing)
        {
            disposed = true;
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FiberImage> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                var dragField = CreateNativeControl();

                SetNativeControl(dragField);
            }

            if (e.NewElement != null)
            {
                Device.BeginInvokeOnMainThread(UpdateImageBitmap);
            }
        }

        protected override ImageView CreateNativeControl()
        {
            var dragField = new ImageView(Context);
            // FitXy scales each axis on its own, so the image's aspect ratio is not kept.
            dragField.SetScaleType(ImageView.ScaleType.FitXy);

            return dragField;
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == FiberImage.PropertySource)
            {
                Device.BeginInvokeOnMainThread(UpdateImageBitmap);
            }
        }

        void UpdateImageBitmap()
        {
            try
            {
                if (Control == null)
                {
                    return;
                }

                // Required to stop renderer callbacks running when view has been destroyed.
                if (disposed)
                {
                    return;
                }

                var drawableImage = Element?.Source;
                if (drawableImage == null)
                {
                    // A null source, or no element, clears the shown image.
                    Control.SetImageBitmap(null);
                    return;
                }

                Bitmap bitmap = null;

                var image = drawableImage.ToDrawingImage();

                if (image != null)
                {
                    if (Element.DrawingContext == null)
                    {
                        // Created only when the element has none, so later sources are drawn into
                        // the context sized for the first image.
                        Element.DrawingContext = DrawingContextBase.Create(image.Size);
                    }

                    var ctx = (DrawingContext)Element.DrawingContext;

                    ctx.DrawImage(image, new System.Drawing.Point(0, 0));

                    bitmap = ctx.GetWorkingBitmap();
                }

                Control.SetImageBitmap(bitmap);
            }
            catch (Exception e)
            {
                Log.LogException(this, e);
            }
        }
    }
}
