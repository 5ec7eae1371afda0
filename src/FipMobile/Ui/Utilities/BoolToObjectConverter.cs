/*
 * Picks one of three fixed objects for a bound bool: one for true, one for false and one for null;
 * the reverse direction is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FipMobile.Ui.Utilities
{
    class BoolToObjectConverter<T> : IValueConverter
    {
        private readonly T _trueObject;
        private readonly T _falseObject;
        private readonly T _nullObject;

        /// <summary>
        /// With only two objects given, a null value yields the false object.
        /// </summary>
        public BoolToObjectConverter(T trueObject, T falseObject) : this(trueObject, falseObject, falseObject)
        {
        }

        public BoolToObjectConverter(T trueObject, T falseObject, T nullObject)
        {
            _trueObject = trueObject;
            _falseObject = falseObject;
            _nullObject = nullObject;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return _nullObject;
            // Any non-null value that is not a boxed bool throws on this cast.
            return (bool) value ? _trueObject : _falseObject;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
