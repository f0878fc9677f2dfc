// Stand-in for Xamarin.Forms: Binding and the expression that follows a path through INotifyPropertyChanged objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public abstract partial class BindingBase
    {
        /// <summary>
        /// The path is split into member names and bracketed keys. The source is Binding.Source or
        /// else the target's context, which is the inherited one when the target property is
        /// BindingContext itself. Each value read passes through the converter, TargetNullValue,
        /// StringFormat and TypeConversion before SetLocal writes it without dropping the binding.
        /// A source event re-runs the whole walk, on the UI thread when needed, and the _writing
        /// flag keeps a write-back from echoing.
        /// </summary>
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }

        internal string GetFormatted(object value)
        {
            return string.Format(CultureInfo.CurrentCulture, StringFormat, value);
        }
    }

    public sealed partial class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding()
        {
        }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            // Here a null or blank path is taken as the source itself, while Xamarin.Forms'
            // Binding constructor throws for either.
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
        /// <summary>
        /// Never read here; in Xamarin.Forms it names a target event that triggers writing back to
        /// the source.
        /// </summary>
        public string UpdateSourceEventName { get; set; }
    }

    // A live binding of one target property: walks the path, listens at every step, writes back for TwoWay/OneWayToSource.
    internal sealed partial class BindingExpression
    {
        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly List<INotifyPropertyChanged> _listened = new List<INotifyPropertyChanged>();
        readonly string[] _parts;
        object _leafOwner;
        string _leafPart;
        bool _applied;
        bool _writing;
        bool _detached;

        public BindingExpression(BindableObject target, BindableProperty property, BindingBase binding)
        {
            _target = target;
            _property = property;
            Binding = binding;
            var path = (binding as Binding)?.Path;
            path = string.IsNullOrWhiteSpace(path) ? "." : path.Trim();
            var parts = new List<string>();
            foreach (var p in path.Split('.'))
            {
                var part = p.Trim();
                var idx = part.IndexOf('[');
                if (idx > 0)
                {
                    parts.Add(part.Substring(0, idx));
                    part = part.Substring(idx);
                }
                if (part.Length > 0)
                {
                    parts.Add(part);
                }
            }
            _parts = parts.ToArray();
        }

        public BindingBase Binding { get; }

        public BindingMode Mode => Binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : Binding.Mode;

        object Source
        {
            get
            {
                if (Binding is Binding b && b.Source != null)
                {
                    return b.Source;
                }
                return _property == BindableObject.BindingContextProperty ? _target.InheritedContext : _target.BindingContext;
            }
        }

        public void Apply(bool contextChanged = false)
        {
            if (_detached)
            {
                return;
            }
            if (contextChanged && Binding is Binding b && b.Source != null && _applied)
            {
                return;
            }
            var mode = Mode;
            if (mode == BindingMode.OneTime && _applied && !contextChanged)
            {
                return;
            }
            _applied = true;
            var ok = Resolve(out var value);
            if (mode == BindingMode.OneWayToSource)
            {
                TargetChanged();
                return;
            }
            object result;
            if (!ok)
            {
                result = Binding.FallbackValue ?? _property.DefaultValue;
            }
            else
            {
                result = value;
                var bd = Binding as Binding;
                if (bd?.Converter != null)
                {
                    result = bd.Converter.Convert(result, _property.ReturnType, bd.ConverterParameter, CultureInfo.CurrentUICulture);
                }
                if (result == null && Binding.TargetNullValue != null)
                {
                    result = Binding.TargetNullValue;
                }
                if (Binding.StringFormat != null && result != null)
                {
                    result = Binding.GetFormatted(result);
                }
            }
            if (!TypeConversion.TryConvert(result, _property.ReturnType, out var converted))
            {
                converted = _property.DefaultValue;
            }
            _writing = true;
            try
            {
                _target.SetLocal(_property, converted, false);
            }
            finally
            {
                _writing = false;
            }
        }

        // Walks the path from the source; listens to every INotifyPropertyChanged along the way.
        bool Resolve(out object value)
        {
            Unlisten();
            var current = Source;
            _leafOwner = null;
            _leafPart = null;
            value = null;
            for (var i = 0; i < _parts.Length; i++)
            {
                var part = _parts[i];
                if (part == ".")
                {
                    continue;
                }
                if (current == null)
                {
                    return false;
                }
                if (current is INotifyPropertyChanged npc)
                {
                    npc.PropertyChanged += OnSourceChanged;
                    _listened.Add(npc);
                }
                _leafOwner = current;
                _leafPart = part;
                if (!TryGetMember(current, part, out current))
                {
                    return false;
                }
            }
            value = current;
            return true;
        }

        static bool TryGetMember(object obj, string part, out object value)
        {
            value = null;
            if (part.StartsWith("["))
            {
                var key = part.Trim('[', ']');
                if (obj is IList list && int.TryParse(key, out var n))
                {
                    if (n < 0 || n >= list.Count)
                    {
                        return false;
                    }
                    value = list[n];
                    return true;
                }
                var indexer = FindIndexer(obj.GetType(), key, out var arg);
                if (indexer == null)
                {
                    return false;
                }
                try
                {
                    value = indexer.GetValue(obj, new[] { arg });
                    return true;
                }
                catch (TargetInvocationException)
                {
                    return false;
                }
            }
            var prop = obj.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            if (prop != null && prop.GetIndexParameters().Length == 0)
            {
                value = prop.GetValue(obj);
                return true;
            }
            // Public fields are read here too, whereas Xamarin.Forms bindings resolve only
            // properties.
            var field = obj.GetType().GetField(part, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                value = field.GetValue(obj);
                return true;
            }
            return false;
        }

        static PropertyInfo FindIndexer(Type type, string key, out object arg)
        {
            arg = key;
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var ps = p.GetIndexParameters();
                if (ps.Length != 1)
                {
                    continue;
                }
                if (ps[0].ParameterType == typeof(string))
                {
                    arg = key;
                    return p;
                }
                if (ps[0].ParameterType == typeof(int) && int.TryParse(key, out var n))
                {
                    arg = n;
                    return p;
                }
            }
            return null;
        }

        void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            var name = e.PropertyName;
            if (!string.IsNullOrEmpty(name) && Array.IndexOf(_parts, name) < 0 && !name.StartsWith("Item") && !Array.Exists(_parts, p => p.StartsWith("[")))
            {
                return;
            }
            if (UiThread.IsInvokeRequired)
            {
                UiThread.BeginInvoke(() => Apply());
            }
            else
            {
                Apply();
            }
        }

        // The target changed: write back to the source for TwoWay and OneWayToSource.
        public void TargetChanged()
        {
            var mode = Mode;
            if (_writing || _detached || (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource))
            {
                return;
            }
            if (mode == BindingMode.OneWayToSource)
            {
                Resolve(out _);
            }
            if (_leafOwner == null || _leafPart == null)
            {
                return;
            }
            var value = _target.GetValue(_property);
            var b = Binding as Binding;
            PropertyInfo prop;
            object[] index = null;
            if (_leafPart.StartsWith("["))
            {
                var key = _leafPart.Trim('[', ']');
                if (_leafOwner is IList list && int.TryParse(key, out var n))
                {
                    list[n] = value;
                    return;
                }
                prop = FindIndexer(_leafOwner.GetType(), key, out var arg);
                index = new[] { arg };
            }
            else
            {
                prop = _leafOwner.GetType().GetProperty(_leafPart, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            }
            if (prop == null || !prop.CanWrite)
            {
                return;
            }
            if (b?.Converter != null)
            {
                value = b.Converter.ConvertBack(value, prop.PropertyType, b.ConverterParameter, CultureInfo.CurrentUICulture);
            }
            if (!TypeConversion.TryConvert(value, prop.PropertyType, out var converted))
            {
                return;
            }
            _writing = true;
            try
            {
                prop.SetValue(_leafOwner, converted, index);
            }
            finally
            {
                _writing = false;
            }
        }

        void Unlisten()
        {
            foreach (var npc in _listened)
            {
                npc.PropertyChanged -= OnSourceChanged;
            }
            _listened.Clear();
        }

        public void Detach()
        {
            _detached = true;
            Unlisten();
        }
    }
}
