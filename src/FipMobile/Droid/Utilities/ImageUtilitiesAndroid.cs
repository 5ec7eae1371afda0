/*
 * Scales an encoded image by a factor and re-encodes it. The JPEG path decodes and scales through
 * DrawingContext and releases both bitmaps in finally. The PNG path decodes as ARGB_8888 with
 * BitmapFactory and disposes everything through using blocks.
 */
using System.IO;
using Android.Content;
using Android.Graphics;
using FipMobile.Utilities;
using Ralsanex.Fip.Images;

namespace FipMobile.Droid.Utilities
{
    public class ImageUtilitiesAndroid : IImagesUtilities
    {
        public byte[] ScaleImageJpeg(byte[] bytes, float percentage, int quality)
        {

            Bitmap oldOne = DrawingContext.CreateBitmap(bytes, true);
            // The new size is the old size times percentage, truncated, so percentage is a factor:
            // a 1000×750 image at 0.5 becomes 500×375.
            Bitmap original = DrawingContext.CreateScaledBitmap((int)(oldOne.Width * percentage), (int)(oldOne.Height * percentage), true, oldOne);
            try
            {
                // Convert bytes
                using (var stream = new MemoryStream())
                {
                    // quality is the JPEG compression quality from 0 to 100, passed through
                    // unchanged.
                    original.Compress(Bitmap.CompressFormat.Jpeg, quality, stream);
                    return stream.ToArray();
                }
            }
            finally
            {
                DrawingContext.ReleaseBitmap(oldOne);
                DrawingContext.ReleaseBitmap(original);
            }
        }

        public byte[] ScaleImagePng(byte[] bytes, float percentage)
        {

            // Convert bytes
            using (var options = new BitmapFactory.Options
            {
                InPreferredConfig = Bitmap.Config.Argb8888,
            })
            {
                using (var oldOne = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, options))
                {
                    using (var original = Bitmap.CreateScaledBitmap(oldOne, (int)(oldOne.Width * percentage), (int)(oldOne.Height * percentage), true))
                    {
                        using (var stream = new MemoryStream())
                        {
                            // PNG is lossless, so the quality value of 100 does not change the
                            // output.
                            original.Compress(Bitmap.CompressFormat.Png, 100, stream);
                            return stream.ToArray();
                        }
                    }
                }
            }
        }
    }
}
