/*
 * Bindable preference items. The base holds display texts, a color, a type and a two-way bindable
 * Data slot. The generic subclass adds a two-way bindable Value of type T, set from its
 * constructor. Only Data and Value notify bindings; the other properties are plain
 * auto-properties.
 */
using Xamarin.Forms;

namespace FipMobile.Files.UserPrefs
{
    public abstract class UserPreferencesField : BindableObject
    {
        public static readonly BindableProperty DataProperty =
            BindableProperty.CreateAttached(nameof(Data), typeof(object), typeof(UserPreferencesField), null, BindingMode.TwoWay);

        public Color TextColor { get; set; }
        public object Data
        {
            get => GetValue(DataProperty);
            set => base.SetValue(DataProperty, value);
        }
        public string SecondText { get; set; }
        public string Text { get; set; }
        public UserPreferencesFieldType Type { get; set; }
    }

    public class UserPreferencesField<T> : UserPreferencesField
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.CreateAttached(nameof(Value), typeof(T), typeof(UserPreferencesField<T>), default(T), BindingMode.TwoWay);

        public T Value
        {
            get => (T) GetValue(ValueProperty);
            set => base.SetValue(ValueProperty, value);
        }

        public UserPreferencesField(T value)
        {
            TextColor = Color.Default;
            // TextColor is set to Default before the value is stored. Data stays null unless
            // assigned separately.
            Value = value;
        }
    }
}
