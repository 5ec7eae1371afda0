/*
 * Holds a table from values of T to image file names and exposes the name for the current Value
 * through the bindable ImageSource property, which views can bind to.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace FipMobile.Ui.Utilities
{
    /// <summary>
    /// This class is used to map an image with a value.
    /// </summary>
    public class ImageViewMapper<T> : BindableObject
    {
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.CreateAttached(
            nameof(ImageSource), typeof(string), typeof(ImageViewMapper<T>), string.Empty, BindingMode.OneWay);

        private readonly Dictionary<T, string> _mappings;
        private T _currentValue;

        public ImageViewMapper()
        {
            _mappings = new Dictionary<T, string>();
        }

        public string ImageSource
        {
            get { return (string)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public T Value
        {
            get
            {
                return _currentValue;
            }
            set
            {
                // An unmapped value clears ImageSource but leaves _currentValue as it was, so the
                // getter still returns the last mapped value.
                if (!_mappings.ContainsKey(value))
                {
                    ImageSource = string.Empty;
                    return;
                }

                _currentValue = value;
                ImageSource = _mappings[_currentValue];
            }
        }

        public void AddMapping(T value, string imageSource)
        {
            // Adding or replacing a mapping does not refresh ImageSource; the new name shows only
            // after Value is set again.
            _mappings[value] = imageSource;
        }
    }
}
