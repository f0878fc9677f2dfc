// Stand-in for Xamarin.Forms: bindable properties and objects (values in layers: trigger, local/binding, style, default).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Every write goes through ChangeLayer, which coerces the new effective value into the top
    /// layer that is set, then validates it (restoring the saved layers and throwing on failure).
    /// It notifies only if the effective value differs, and changing handlers still see the old
    /// layers. A context comes from the parent through SetInheritedBindingContext unless it is set
    /// locally or bound, and each change reapplies the object's other bindings before passing the
    /// context to InheritingChildren.
    /// </summary>
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource,
        OneTime
    }

    public sealed partial class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
            ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging,
            CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator, bool attached)
        {
            // No argument is checked here, whereas Xamarin.Forms throws for a null name or type
            // and for a default value that does not fit the return type.
            PropertyName = propertyName;
            ReturnType = returnType;
            DeclaringType = declaringType;
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
            {
                defaultValue = Activator.CreateInstance(returnType);
            }
            DefaultValue = defaultValue;
            ValidateValue = validateValue;
            PropertyChanged = propertyChanged;
            PropertyChanging = propertyChanging;
            CoerceValue = coerceValue;
            DefaultValueCreator = defaultValueCreator;
            IsAttached = attached;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly { get; internal set; }
        internal bool IsAttached { get; }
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
            return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true);
        }

        public override string ToString()
        {
            return DeclaringType?.Name + "." + PropertyName;
        }
    }

    public abstract partial class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object),
            typeof(BindableObject), null, propertyChanged: (b, o, n) => b.BindingContextChangedCore());

        internal sealed class Slot
        {
            public object Local;
            public bool HasLocal;
            public object Style;
            public bool HasStyle;
            public List<KeyValuePair<object, object>> Triggers;
            public object Default;
            public bool HasDefault;
            public BindingExpression Binding;

            public (object, bool, object, bool, List<KeyValuePair<object, object>>) Save() => (Local, HasLocal, Style, HasStyle, Triggers?.ToList());

            public void Restore((object, bool, object, bool, List<KeyValuePair<object, object>>) v) => (Local, HasLocal, Style, HasStyle, Triggers) = v;
        }

        // Shorthand for the stand-in's own properties: Bp<Owner, Type>(name, default, mode, changed, coerce).
        internal static BindableProperty Bp<TOwner, T>(string name, object defaultValue = null, BindingMode mode = BindingMode.OneWay,
            BindableProperty.BindingPropertyChangedDelegate changed = null, BindableProperty.CoerceValueDelegate coerce = null,
            BindableProperty.CreateDefaultValueDelegate creator = null, BindableProperty.ValidateValueDelegate validate = null)
        {
            return BindableProperty.Create(name, typeof(T), typeof(TOwner), defaultValue, mode, validate, changed, null, coerce, creator);
        }

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
        internal object InheritedContext;

        public event PropertyChangedEventHandler PropertyChanged;
        public event Xamarin.Forms.PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get
            {
                var s = Find(BindingContextProperty);
                return s != null && (s.HasLocal || s.Binding != null) ? s.Local : InheritedContext;
            }
            set { SetValue(BindingContextProperty, value); }
        }

        internal Slot Find(BindableProperty property)
        {
            _slots.TryGetValue(property, out var s);
            return s;
        }

        internal Slot GetSlot(BindableProperty property)
        {
            if (!_slots.TryGetValue(property, out var s))
            {
                _slots[property] = s = new Slot();
            }
            return s;
        }

        internal IEnumerable<KeyValuePair<BindableProperty, Slot>> Slots => _slots.ToList();

        object Effective(BindableProperty property, Slot s)
        {
            if (property == BindingContextProperty)
            {
                return BindingContext;
            }
            if (s != null)
            {
                if (s.Triggers != null && s.Triggers.Count > 0)
                {
                    return s.Triggers[s.Triggers.Count - 1].Value;
                }
                if (s.HasLocal)
                {
                    return s.Local;
                }
                if (s.HasStyle)
                {
                    return s.Style;
                }
            }
            if (property.DefaultValueCreator != null)
            {
                s = GetSlot(property);
                if (!s.HasDefault)
                {
                    s.Default = property.DefaultValueCreator(this);
                    s.HasDefault = true;
                }
                return s.Default;
            }
            return property.DefaultValue;
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }
            return Effective(property, Find(property));
        }

        public bool IsSet(BindableProperty property)
        {
            var s = Find(property);
            return s != null && (s.HasLocal || s.HasStyle || (s.Triggers != null && s.Triggers.Count > 0));
        }

        public void SetValue(BindableProperty property, object value)
        {
            // A null property fails here with NullReferenceException, where Xamarin.Forms throws
            // ArgumentNullException.
            if (property.IsReadOnly)
            {
                throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
            }
            SetLocal(property, value, true);
        }

        // Sets the local value; fromUser=true means it is not the binding writing, so a OneWay binding is dropped (as in Xamarin.Forms).
        internal void SetLocal(BindableProperty property, object value, bool fromUser, bool keepBinding = false)
        {
            value = Convert(property, value);
            var s = GetSlot(property);
            if (fromUser && s.Binding != null && !keepBinding)
            {
                var mode = s.Binding.Mode;
                if (mode == BindingMode.OneWay || mode == BindingMode.OneTime)
                {
                    RemoveBinding(property);
                }
            }
            if (fromUser && !keepBinding)
            {
                OnValueSetByUser(property);
            }
            ChangeLayer(property, s, () =>
            {
                s.Local = value;
                s.HasLocal = true;
            });
            if (fromUser && s.Binding != null)
            {
                s.Binding.TargetChanged();
            }
        }

        internal virtual void OnValueSetByUser(BindableProperty property)
        {
        }

        internal void SetStyleValue(BindableProperty property, object value, bool set)
        {
            var s = GetSlot(property);
            if (set)
            {
                value = Convert(property, value);
            }
            ChangeLayer(property, s, () =>
            {
                s.Style = set ? value : null;
                s.HasStyle = set;
            });
        }

        internal void SetTriggerValue(BindableProperty property, object owner, object value, bool set)
        {
            var s = GetSlot(property);
            if (set)
            {
                value = Convert(property, value);
            }
            ChangeLayer(property, s, () =>
            {
                s.Triggers = s.Triggers ?? new List<KeyValuePair<object, object>>();
                s.Triggers.RemoveAll(p => p.Key == owner);
                if (set)
                {
                    s.Triggers.Add(new KeyValuePair<object, object>(owner, value));
                }
            });
            if (s.Binding != null && s.Binding.Mode == BindingMode.TwoWay)
            {
                s.Binding.TargetChanged();
            }
        }

        void ChangeLayer(BindableProperty property, Slot s, Action change)
        {
            var old = Effective(property, s);
            var wasContext = property == BindingContextProperty;
            var saved = s.Save();
            change();
            var now = Effective(property, s);
            if (property.CoerceValue != null)
            {
                var coerced = property.CoerceValue(this, now);
                if (!Equals(coerced, now))
                {
                    if (s.Triggers != null && s.Triggers.Count > 0)
                    {
                        var last = s.Triggers[s.Triggers.Count - 1];
                        s.Triggers[s.Triggers.Count - 1] = new KeyValuePair<object, object>(last.Key, coerced);
                    }
                    else if (s.HasLocal)
                    {
                        s.Local = coerced;
                    }
                    else
                    {
                        s.Style = coerced;
                    }
                    now = coerced;
                }
            }
            // Here validation runs on the coerced effective value, while Xamarin.Forms validates
            // the incoming value before coercing it.
            if (property.ValidateValue != null && !property.ValidateValue(this, now))
            {
                s.Restore(saved);
                throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", "value");
            }
            if (SameValue(old, now))
            {
                return;
            }
            // The "changing" notifications still see the old value.
            var after = s.Save();
            s.Restore(saved);
            property.PropertyChanging?.Invoke(this, old, now);
            OnPropertyChanging(property.PropertyName);
            s.Restore(after);
            if (!wasContext)
            {
                OnPropertyChanged(property.PropertyName);
            }
            property.PropertyChanged?.Invoke(this, old, now);
            if (wasContext)
            {
                OnPropertyChanged(property.PropertyName);
            }
        }

        static bool SameValue(object a, object b)
        {
            if (a == null || b == null)
            {
                return a == null && b == null;
            }
            // Reference types other than string count as the same only when they are one object,
            // whereas Xamarin.Forms compares with Equals and keeps reference equality for
            // BindingContext alone.
            return a.GetType().IsValueType || a is string ? a.Equals(b) : ReferenceEquals(a, b);
        }

        internal static object Convert(BindableProperty property, object value)
        {
            if (TypeConversion.TryConvert(value, property.ReturnType, out var converted))
            {
                return converted;
            }
            throw new ArgumentException($"Value of type {value?.GetType().FullName} is an invalid value for {property.PropertyName} ({property.ReturnType.Name})", nameof(value));
        }

        public void ClearValue(BindableProperty property)
        {
            // Read-only properties are cleared here without a check, where Xamarin.Forms throws
            // InvalidOperationException.
            var s = Find(property);
            if (s == null)
            {
                return;
            }
            if (s.Binding != null && s.Binding.Mode != BindingMode.TwoWay && s.Binding.Mode != BindingMode.OneWayToSource)
            {
                RemoveBinding(property);
            }
            OnValueSetByUser(property);
            ChangeLayer(property, s, () =>
            {
                s.Local = null;
                s.HasLocal = false;
            });
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (binding == null)
            {
                throw new ArgumentNullException(nameof(binding));
            }
            RemoveBinding(targetProperty);
            OnValueSetByUser(targetProperty);
            var s = GetSlot(targetProperty);
            s.Binding = new BindingExpression(this, targetProperty, binding);
            s.Binding.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            var s = Find(property);
            if (s?.Binding != null)
            {
                var b = s.Binding;
                s.Binding = null;
                b.Detach();
            }
        }

        internal BindingBase GetBinding(BindableProperty property)
        {
            return Find(property)?.Binding?.Binding;
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable == null)
            {
                return;
            }
            var s = bindable.Find(BindingContextProperty);
            var old = bindable.BindingContext;
            bindable.InheritedContext = value;
            if (s?.Binding != null)
            {
                // BindingContext="{Binding ...}" reads from the inherited context.
                s.Binding.Apply();
                return;
            }
            if (s != null && s.HasLocal)
            {
                return;
            }
            if (!SameValue(old, value))
            {
                bindable.OnPropertyChanging(nameof(BindingContext));
                bindable.BindingContextChangedCore();
                bindable.OnPropertyChanged(nameof(BindingContext));
            }
        }

        void BindingContextChangedCore()
        {
            foreach (var pair in Slots)
            {
                if (pair.Key != BindingContextProperty && pair.Value.Binding != null)
                {
                    pair.Value.Binding.Apply(true);
                }
            }
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
            foreach (var child in InheritingChildren())
            {
                SetInheritedBindingContext(child, BindingContext);
            }
        }

        // Objects that take this object's BindingContext (logical children, gesture recognizers, spans, menu items...).
        internal virtual IEnumerable<BindableObject> InheritingChildren()
        {
            return Enumerable.Empty<BindableObject>();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new Xamarin.Forms.PropertyChangingEventArgs(propertyName));
        }
    }

    public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);

    public partial class PropertyChangingEventArgs : EventArgs
    {
        public PropertyChangingEventArgs(string propertyName)
        {
            PropertyName = propertyName;
        }

        public virtual string PropertyName { get; }
    }

    public static partial class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
        {
            self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
        }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}

namespace Xamarin.Forms.Internals
{
    // Value conversions used by SetValue and by bindings: assignable, implicit operators, numbers/enums/strings, nullable.
    public static partial class TypeConversion
    {
        public static bool TryConvert(object value, Type type, out object result)
        {
            result = value;
            if (type == typeof(object))
            {
                return true;
            }
            if (value == null)
            {
                if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                {
                    result = Activator.CreateInstance(type);
                }
                return true;
            }
            if (type.IsInstanceOfType(value))
            {
                return true;
            }
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
            {
                return true;
            }
            var vt = value.GetType();
            var op = FindImplicit(target, vt, target) ?? FindImplicit(vt, vt, target);
            if (op != null)
            {
                result = op.Invoke(null, new[] { value });
                return true;
            }
            try
            {
                if (target == typeof(string))
                {
                    result = value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
                    return true;
                }
                if (target.IsEnum)
                {
                    result = value is string s ? Enum.Parse(target, s.Trim(), true) : Enum.ToObject(target, value);
                    return true;
                }
                if (value is string str && target == typeof(bool))
                {
                    result = bool.Parse(str.Trim());
                    return true;
                }
                if (value is IConvertible && (target.IsPrimitive || target == typeof(decimal)))
                {
                    result = System.Convert.ChangeType(value, target, value is string ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture);
                    return true;
                }
                if (value is string ts && target == typeof(TimeSpan))
                {
                    result = TimeSpan.Parse(ts, CultureInfo.InvariantCulture);
                    return true;
                }
                if (value is string ds && target == typeof(DateTime))
                {
                    result = DateTime.Parse(ds, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
            }
            result = null;
            return false;
        }

        static MethodInfo FindImplicit(Type onType, Type from, Type to)
        {
            foreach (var m in onType.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType))
                {
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(from))
                    {
                        return m;
                    }
                }
            }
            return null;
        }
    }
}
