/*
 * A one-way binding converter that turns an ICmaxDrawable into an ImageSource. Rendering is put
 * off into the stream factory, so it runs only when the image loads. Each call of the factory
 * renders again into a new memory stream.
 */
using System;
using System.Globalization;
using System.IO;
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models.Tests;
using Xamarin.Forms;

namespace FipMobile.Ui.Converters
{
    class ICmaxDrawableImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any value that is not an ICmaxDrawable gives null, so no image is shown.
            if (!(value is ICmaxDrawable cmaxImage))
            {
                return null;
            }

            return ImageSource.FromStream(() =>
            {
                DrawingImage image = cmaxImage.ToDrawingImage();
                return new MemoryStream(image.GetBytes());
            });
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
