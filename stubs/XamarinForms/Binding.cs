// Stand-in for Xamarin.Forms (Binding, IValueConverter and the binding engine), written from the program's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
        internal virtual object SourceObject
        {
            get { return null; }
        }
    }

    public class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding()
        {
        }

        /// <summary>
        /// A null or blank path is accepted here and later handled like the self path "."; the
        /// Xamarin.Forms constructor throws ArgumentNullException for a null path and
        /// ArgumentException for a blank one.
        /// </summary>
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        /// <summary>
        /// Path, Converter, ConverterParameter and Source take a new value at any time here; in
        /// Xamarin.Forms, changing one while the binding is applied throws
        /// InvalidOperationException.
        /// </summary>
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }

        internal override object SourceObject
        {
            get { return Source; }
        }
    }

    /// <summary>One applied binding: follows the path from the source, listening to every object on it, and carries values both ways.</summary>
    internal sealed class BindingExpression
    {
        private readonly BindableObject _target;
        private readonly BindableProperty _property;
        private readonly List<INotifyPropertyChanged> _listened = new List<INotifyPropertyChanged>();
        private readonly string[] _parts;
        private object _source;
        private bool _updating;

        public BindingExpression(BindableObject target, BindableProperty property, BindingBase binding)
        {
            _target = target;
            _property = property;
            Binding = binding;
            string path = (binding as Binding)?.Path;
            _parts = string.IsNullOrWhiteSpace(path) || path.Trim() == Xamarin.Forms.Binding.SelfPath
                ? new string[0]
                : SplitPath(path.Trim());
        }

        public BindingBase Binding { get; }

        public bool IsSourceToTargetOnly
        {
            get { return Mode == BindingMode.OneWay || Mode == BindingMode.OneTime; }
        }

        private BindingMode Mode
        {
            get { return Binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : Binding.Mode; }
        }

        public void Apply(object source)
        {
            Unlisten();
            _source = source;
            if (Mode != BindingMode.OneTime)
            {
                Listen();
            }
            if (Mode == BindingMode.OneWayToSource)
            {
                TargetChanged();
                return;
            }
            SourceChanged();
        }

        public void Unapply()
        {
            Unlisten();
            _source = null;
        }

        /// <summary>The target property was set: a two-way or one-way-to-source binding writes the value back.</summary>
        public void TargetChanged()
        {
            if (_updating || _source == null || (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource) || _parts.Length == 0)
            {
                return;
            }
            object owner = Walk(_parts.Length - 1);
            if (owner == null)
            {
                return;
            }
            object value = _target.GetValue(_property);
            var binding = Binding as Binding;
            string last = _parts[_parts.Length - 1];
            Type memberType = GetMemberType(owner, last);
            if (binding?.Converter != null)
            {
                value = binding.Converter.ConvertBack(value, memberType ?? typeof(object), binding.ConverterParameter, CultureInfo.CurrentUICulture);
            }
            if (memberType != null)
            {
                value = BindableObject.ConvertTo(value, memberType);
            }
            _updating = true;
            try
            {
                SetMember(owner, last, value);
            }
            finally
            {
                _updating = false;
            }
        }

        private void SourceChanged()
        {
            if (_updating)
            {
                return;
            }
            bool found;
            object value = Evaluate(out found);
            var binding = Binding as Binding;
            if (!found)
            {
                value = Binding.FallbackValue ?? _property.DefaultValue;
            }
            else
            {
                if (binding?.Converter != null)
                {
                    value = binding.Converter.Convert(value, _property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
                }
                if (value == null && Binding.TargetNullValue != null)
                {
                    value = Binding.TargetNullValue;
                }
                if (Binding.StringFormat != null)
                {
                    value = string.Format(CultureInfo.CurrentUICulture, Binding.StringFormat, value);
                }
            }
            if (value == null && _property.ReturnType.IsValueType)
            {
                value = _property.DefaultValue;
            }
            _updating = true;
            try
            {
                _target.SetValueFromBinding(_property, value);
            }
            finally
            {
                _updating = false;
            }
        }

        private object Evaluate(out bool found)
        {
            found = _source != null;
            if (!found)
            {
                return null;
            }
            object current = Walk(_parts.Length - 1);
            if (_parts.Length == 0)
            {
                return current;
            }
            if (current == null)
            {
                found = false;
                return null;
            }
            return GetMember(current, _parts[_parts.Length - 1], out found);
        }

        /// <summary>The object reached after the first <paramref name="count"/> parts of the path.</summary>
        private object Walk(int count)
        {
            object current = _source;
            for (int i = 0; i < count && current != null; i++)
            {
                bool found;
                current = GetMember(current, _parts[i], out found);
            }
            return current;
        }

        private void Listen()
        {
            object current = _source;
            for (int i = 0; i < _parts.Length && current != null; i++)
            {
                var notifying = current as INotifyPropertyChanged;
                if (notifying != null)
                {
                    notifying.PropertyChanged += OnSourcePropertyChanged;
                }
                _listened.Add(notifying);
                bool found;
                current = i < _parts.Length - 1 ? GetMember(current, _parts[i], out found) : null;
            }
        }

        private void Unlisten()
        {
            foreach (INotifyPropertyChanged n in _listened)
            {
                if (n != null)
                {
                    n.PropertyChanged -= OnSourcePropertyChanged;
                }
            }
            _listened.Clear();
        }

        /// <summary>A change of the source seen off the main thread reaches the view on the main loop.</summary>
        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!MainLoop.IsMainThread)
            {
                MainLoop.Post(() => OnSourcePropertyChanged(sender, e));
                return;
            }
            int index = _listened.IndexOf(sender as INotifyPropertyChanged);
            string part = index >= 0 && index < _parts.Length ? _parts[index] : null;
            string name = part == null ? null : (part.StartsWith("[") ? "Item" : part.Split('[')[0]);
            if (!string.IsNullOrEmpty(e.PropertyName) && name != null && e.PropertyName != name && e.PropertyName != "Item[]"
                && e.PropertyName != "Item")
            {
                return;
            }
            if (_updating)
            {
                return;
            }
            bool sourceToTarget = Mode != BindingMode.OneWayToSource;
            if (index < _parts.Length - 1)
            {
                Unlisten();
                Listen();
            }
            if (sourceToTarget)
            {
                SourceChanged();
            }
            else if (index < _parts.Length - 1)
            {
                TargetChanged();
            }
        }

        private static string[] SplitPath(string path)
        {
            var parts = new List<string>();
            foreach (string piece in path.Split('.'))
            {
                string p = piece.Trim();
                int bracket = p.IndexOf('[');
                if (bracket > 0)
                {
                    parts.Add(p.Substring(0, bracket));
                    p = p.Substring(bracket);
                }
                while (p.StartsWith("["))
                {
                    int close = p.IndexOf(']');
                    parts.Add(p.Substring(0, close + 1));
                    p = p.Substring(close + 1);
                }
                if (p.Length > 0)
                {
                    parts.Add(p);
                }
            }
            return parts.ToArray();
        }

        private static object GetMember(object owner, string part, out bool found)
        {
            found = true;
            if (part.StartsWith("["))
            {
                string key = part.Substring(1, part.Length - 2);
                if (owner is IList list && int.TryParse(key, out int index))
                {
                    found = index >= 0 && index < list.Count;
                    return found ? list[index] : null;
                }
                PropertyInfo indexer = FindIndexer(owner.GetType());
                if (indexer != null)
                {
                    return indexer.GetValue(owner, new[] { BindableObject.ConvertTo(key, indexer.GetIndexParameters()[0].ParameterType) });
                }
                found = false;
                return null;
            }
            PropertyInfo property = FindProperty(owner.GetType(), part);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                return property.GetValue(owner);
            }
            FieldInfo field = owner.GetType().GetField(part, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                return field.GetValue(owner);
            }
            found = false;
            return null;
        }

        private static Type GetMemberType(object owner, string part)
        {
            if (part.StartsWith("["))
            {
                return FindIndexer(owner.GetType())?.PropertyType;
            }
            PropertyInfo property = FindProperty(owner.GetType(), part);
            return property?.PropertyType ?? owner.GetType().GetField(part)?.FieldType;
        }

        private static void SetMember(object owner, string part, object value)
        {
            if (part.StartsWith("["))
            {
                string key = part.Substring(1, part.Length - 2);
                if (owner is IList list && int.TryParse(key, out int index))
                {
                    list[index] = value;
                    return;
                }
                PropertyInfo indexer = FindIndexer(owner.GetType());
                indexer?.SetValue(owner, value, new[] { BindableObject.ConvertTo(key, indexer.GetIndexParameters()[0].ParameterType) });
                return;
            }
            PropertyInfo property = FindProperty(owner.GetType(), part);
            if (property != null && property.CanWrite && property.GetSetMethod() != null)
            {
                property.SetValue(owner, value);
                return;
            }
            owner.GetType().GetField(part)?.SetValue(owner, value);
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null)
                {
                    return p;
                }
            }
            foreach (Type i in type.GetInterfaces())
            {
                PropertyInfo p = i.GetProperty(name);
                if (p != null)
                {
                    return p;
                }
            }
            return null;
        }

        private static PropertyInfo FindIndexer(Type type)
        {
            foreach (PropertyInfo p in type.GetProperties())
            {
                if (p.GetIndexParameters().Length == 1)
                {
                    return p;
                }
            }
            return null;
        }
    }
}
