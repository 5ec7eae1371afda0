/*
 * Maps a bound value of type T to an image file through a caller-supplied dictionary of file
 * names; lookup failures are logged and yield null instead of throwing.
 */
using Xamarin.Forms;
using System.Globalization;
using System;
using System.Collections.Generic;
using Ralsanex.Mvvm;

namespace FipMobile.Ui.Utilities
{
    /// <summary>
    /// Image converter.
    /// </summary>
    [ContentProperty("Text")]
    class ImageConverter<T> : IValueConverter
    {
        private readonly Dictionary<T, string> _imageDictionary;

        public ImageConverter(Dictionary<T, string> imageDictionary)
        {
            // The caller's dictionary is kept by reference, so later changes to it affect
            // conversions.
            _imageDictionary = imageDictionary;
        }

        /// <summary>
        /// Convert a value to an image.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A missing key, a value that is not a T or a null key all throw here and fall
                // into the catch below.
                return ImageSource.FromFile(_imageDictionary[(T)value]);
            }
            catch (Exception exception)
            {
               Log.LogException(this, exception);
                return null;
            }
        }

        /// <summary>
        /// The reverse conversion is not implemented.
        /// </summary>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
