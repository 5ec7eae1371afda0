// Stand-in for Xamarin.Forms (BindableObject, BindableProperty), written from the program's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource,
        OneTime
    }

    public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);

    public class PropertyChangingEventArgs : EventArgs
    {
        public PropertyChangingEventArgs(string propertyName)
        {
            PropertyName = propertyName;
        }

        public virtual string PropertyName { get; }
    }

    /// <summary>A property whose value a <see cref="BindableObject"/> stores, coerces, validates and notifies.</summary>
    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        private BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
            ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging,
            CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator, bool isReadOnly)
        {
            // No arguments are checked here: Xamarin.Forms throws ArgumentNullException for a null
            // name or type and ArgumentException for a default value of the wrong type, while here
            // a null returnType fails with NullReferenceException below and a mismatched default
            // is kept.
            PropertyName = propertyName;
            ReturnType = returnType;
            DeclaringType = declaringType;
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
            ValidateValue = validateValue;
            PropertyChanged = propertyChanged;
            PropertyChanging = propertyChanging;
            CoerceValue = coerceValue;
            DefaultValueCreator = defaultValueCreator;
            IsReadOnly = isReadOnly;
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
            {
                defaultValue = Activator.CreateInstance(returnType);
            }
            DefaultValue = defaultValue;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly { get; }
        internal ValidateValueDelegate ValidateValue { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }
        internal BindingPropertyChangingDelegate PropertyChanging { get; }
        internal CoerceValueDelegate CoerceValue { get; }
        internal CreateDefaultValueDelegate DefaultValueCreator { get; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false);
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
        }

        internal object GetDefault(BindableObject bindable)
        {
            return DefaultValueCreator != null ? DefaultValueCreator(bindable) : DefaultValue;
        }

        internal bool IsValidType(object value)
        {
            if (value == null)
            {
                return !ReturnType.IsValueType || Nullable.GetUnderlyingType(ReturnType) != null;
            }
            return ReturnType.IsInstanceOfType(value);
        }

        public override string ToString()
        {
            return PropertyName;
        }
    }

    public interface IElementController
    {
        void SetValueFromRenderer(BindableProperty property, object value);
    }

    /// <summary>An object whose bindable properties store values, carry bindings and notify changes.</summary>
    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object),
            typeof(BindableObject), null, BindingMode.OneWay, null, (b, o, n) => b.BindingContextChangedInternal());

        private readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        private readonly Dictionary<BindableProperty, BindingExpression> _bindings = new Dictionary<BindableProperty, BindingExpression>();
        private bool _bindingContextInherited;
        private object _inheritedContext;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get { return GetValue(BindingContextProperty); }
            set
            {
                _bindingContextInherited = false;
                SetValue(BindingContextProperty, value);
            }
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }
            object value;
            if (_values.TryGetValue(property, out value))
            {
                return value;
            }
            value = property.GetDefault(this);
            if (property.DefaultValueCreator != null)
            {
                // Storing the created default makes IsSet true after a mere read; in Xamarin.Forms
                // a value from DefaultValueCreator does not count as set.
                _values[property] = value;
            }
            return value;
        }

        /// <summary>Sets a value as the program does: a one-way or one-time binding of the property is dropped, a two-way one carries the value back.</summary>
        public void SetValue(BindableProperty property, object value)
        {
            BindingExpression expression;
            if (_bindings.TryGetValue(property, out expression) && expression.IsSourceToTargetOnly)
            {
                RemoveBinding(property);
            }
            SetValueKeepingBindings(property, value);
        }

        /// <summary>Sets a value as a control or renderer does: the property's bindings stay.</summary>
        internal void SetValueKeepingBindings(BindableProperty property, object value)
        {
            SetValueCore(property, value);
            BindingExpression expression;
            if (_bindings.TryGetValue(property, out expression))
            {
                expression.TargetChanged();
            }
        }

        public void ClearValue(BindableProperty property)
        {
            object old = GetValue(property);
            if (!_values.ContainsKey(property))
            {
                return;
            }
            // The changing notifications fire even when clearing leaves the value equal, and the
            // delegate gets DefaultValue even when a DefaultValueCreator gives another;
            // Xamarin.Forms sends them only when the value changes.
            OnPropertyChanging(property.PropertyName);
            property.PropertyChanging?.Invoke(this, old, property.DefaultValue);
            _values.Remove(property);
            object now = GetValue(property);
            if (!Equals(old, now))
            {
                OnPropertyChanged(property.PropertyName);
                property.PropertyChanged?.Invoke(this, old, now);
            }
        }

        public bool IsSet(BindableProperty property)
        {
            return _values.ContainsKey(property);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null)
            {
                throw new ArgumentNullException(nameof(targetProperty));
            }
            if (binding == null)
            {
                throw new ArgumentNullException(nameof(binding));
            }
            RemoveBinding(targetProperty);
            var expression = new BindingExpression(this, targetProperty, binding);
            _bindings[targetProperty] = expression;
            expression.Apply(binding.SourceObject ?? (targetProperty == BindingContextProperty ? _inheritedContext : BindingContext));
        }

        /// <summary>Binds to a path of the binding context. An instance method (Forms has it as an extension) because the program also calls it
        /// without a receiver and from files that do not import Xamarin.Forms.</summary>
        public void SetBinding(BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            string stringFormat = null)
        {
            SetBinding(targetProperty, new Binding(path, mode, converter, null, stringFormat));
        }

        public void RemoveBinding(BindableProperty property)
        {
            BindingExpression expression;
            if (_bindings.TryGetValue(property, out expression))
            {
                expression.Unapply();
                _bindings.Remove(property);
            }
        }

        /// <summary>Hands the parent's binding context down: it becomes the context unless one is set here, or the source of a binding of BindingContext.</summary>
        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            bindable._inheritedContext = value;
            BindingExpression contextBinding;
            if (bindable._bindings.TryGetValue(BindingContextProperty, out contextBinding))
            {
                if (contextBinding.Binding.SourceObject == null)
                {
                    contextBinding.Apply(value);
                }
                return;
            }
            if (bindable.IsSet(BindingContextProperty) && !bindable._bindingContextInherited)
            {
                return;
            }
            bindable.SetValueCore(BindingContextProperty, value);
            bindable._bindingContextInherited = true;
        }

        /// <summary>Sets a value as a binding does: no push back to the source of the property's own binding.</summary>
        internal void SetValueFromBinding(BindableProperty property, object value)
        {
            SetValueCore(property, value);
        }

        private void SetValueCore(BindableProperty property, object value)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }
            // This stub also turns strings into enums and XAML types, and a value it cannot
            // convert is stored as given, where Xamarin.Forms leaves the property unchanged.
            value = ConvertTo(value, property.ReturnType);
            if (property.ValidateValue != null && !property.ValidateValue(this, value))
            {
                throw new ArgumentException("Value is an invalid value for " + property.PropertyName, nameof(value));
            }
            if (property.CoerceValue != null)
            {
                value = property.CoerceValue(this, value);
            }
            object old = GetValue(property);
            if (Equals(old, value))
            {
                _values[property] = value;
                if (property == BindingContextProperty)
                {
                    _bindingContextInherited = false;
                }
                return;
            }
            property.PropertyChanging?.Invoke(this, old, value);
            OnPropertyChanging(property.PropertyName);
            _values[property] = value;
            if (property == BindingContextProperty)
            {
                _bindingContextInherited = false;
            }
            OnPropertyChanged(property.PropertyName);
            property.PropertyChanged?.Invoke(this, old, value);
        }

        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target.IsEnum)
                {
                    return value is string text ? Enum.Parse(target, text) : Enum.ToObject(target, value);
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                {
                    return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
                }
                if (value is string s)
                {
                    return Xaml.XamlValueConverter.FromString(s, target);
                }
            }
            catch (Exception)
            {
            }
            return value;
        }

        private void BindingContextChangedInternal()
        {
            object context = BindingContext;
            foreach (var pair in new List<KeyValuePair<BindableProperty, BindingExpression>>(_bindings))
            {
                if (pair.Value.Binding.SourceObject == null && pair.Key != BindingContextProperty)
                {
                    pair.Value.Apply(context);
                }
            }
            PropagateBindingContext(context);
            OnBindingContextChanged();
        }

        internal virtual void PropagateBindingContext(object context)
        {
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        protected void ApplyBindings()
        {
            BindingContextChangedInternal();
        }
    }
}
