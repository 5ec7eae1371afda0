using Xamarin.Forms;
using System;
using System.Globalization;

namespace FipMobile.Ui.Utilities
{
    /// <summary>
    /// A Binding converter which converts booleans values to the
    /// Pass and Fail images.
    /// </summary>
    [ContentProperty("Text")]
    class BoolToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Both images are created once and shared by every conversion.
        /// </summary>
        private static readonly ImageSource PassImage = ImageSource.FromFile("ic_pass");
        private static readonly ImageSource FailImage = ImageSource.FromFile("ic_fail");

        /// <summary>
        /// Convert the bool to a pass (true) or fail (false) image.
        /// </summary>
        public object Convert(object value, Type type, object parameters, CultureInfo cultureInfo)
        {
            // A null value shows the transparent image instead of a pass or fail icon.
            if (value == null)
            {
                return ImageSource.FromFile("px_transparent.png");
            }

            // Unboxing to bool? accepts a boxed bool; any other type throws InvalidCastException.
            var nval = (bool?)value;

            if (nval.HasValue)
            {
                if (nval.GetValueOrDefault())
                {
                    return PassImage;
                }

                return FailImage;
            }
            return ImageSource.FromFile("px_transparent.png");
        }

        public object ConvertBack(object value, Type type, object parameters, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
