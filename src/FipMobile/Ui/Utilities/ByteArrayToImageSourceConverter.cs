using Xamarin.Forms;
using System;
using System.Globalization;
using System.IO;

namespace FipMobile.Ui.Utilities
{
    /// <summary>
    /// Convert a byte array to a image source.
    /// </summary>
    [ContentProperty("ByteArray")]
    class ByteArrayToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Execute the conversion.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The image source from byte array if conversion succeed.</returns>
        public object Convert(object value, Type type, object parameters, CultureInfo cultureInfo)
        {
            if (value != null)
            {
                // The cast happens inside the factory, so a value that is not a byte array fails
                // when the image loads, not here. Each load gets a new stream.
                return ImageSource.FromStream(() => new MemoryStream((byte[])value));
            }

            // A null array gives no image source.
            return null;
        }

        public object ConvertBack(object value, Type type, object parameters, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
