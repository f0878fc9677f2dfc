// Stand-in for Xamarin.Forms: styles, setters, triggers and conditions (applied as their own value layers, reverted cleanly).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    // Marks the constructor parameter that a XAML attribute of this name fills (Style TargetType, ListView CachingStrategy...).
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed partial class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [ContentProperty(nameof(Value))]
    public sealed partial class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public string TargetName { get; set; }

        internal object ValueFor(BindableObject target)
        {
            if (Value is DynamicResource dr)
            {
                return target is Element e && e.TryGetResource(dr.Key, out var v) ? v : Property.DefaultValue;
            }
            return Value;
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed partial class Style
    {
        internal const string StyleClassPrefix = "Xamarin.Forms.StyleClass.";
        readonly List<BindableObject> _targets = new List<BindableObject>();

        public Style([Parameter("TargetType")] Type targetType)
        {
            TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType));
        }

        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();
        public Style BasedOn { get; set; }
        public string BaseResourceKey { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public bool CanCascade { get; set; }
        public string Class { get; set; }

        IEnumerable<Setter> AllSetters(BindableObject target)
        {
            var basedOn = BasedOn;
            if (basedOn == null && BaseResourceKey != null && target is Element e && e.TryGetResource(BaseResourceKey, out var r))
            {
                basedOn = r as Style;
            }
            return basedOn == null ? Setters : basedOn.AllSetters(target).Concat(Setters);
        }

        IEnumerable<TriggerBase> AllTriggers()
        {
            return BasedOn == null ? Triggers : BasedOn.AllTriggers().Concat(Triggers);
        }

        internal void Apply(BindableObject target)
        {
            if (!TargetType.IsInstanceOfType(target))
            {
                throw new InvalidOperationException($"Style TargetType {TargetType.FullName} is not compatible with element target type {target.GetType().FullName}");
            }
            _targets.Add(target);
            foreach (var s in AllSetters(target))
            {
                if (s.Value is BindingBase b)
                {
                    if (!target.IsSet(s.Property))
                    {
                        target.SetBinding(s.Property, b);
                    }
                    continue;
                }
                target.SetStyleValue(s.Property, s.ValueFor(target), true);
            }
            foreach (var t in AllTriggers())
            {
                t.Attach(target);
            }
        }

        internal void Unapply(BindableObject target)
        {
            _targets.Remove(target);
            foreach (var s in AllSetters(target))
            {
                target.SetStyleValue(s.Property, null, false);
            }
            foreach (var t in AllTriggers())
            {
                t.Detach(target);
            }
        }
    }

    public abstract partial class TriggerBase : BindableObject
    {
        readonly HashSet<BindableObject> _active = new HashSet<BindableObject>();
        readonly List<BindableObject> _targets = new List<BindableObject>();

        protected TriggerBase(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; }
        public bool IsSealed { get; internal set; }
        internal virtual IList<Setter> SetterList => Array.Empty<Setter>();

        internal void Attach(BindableObject target)
        {
            IsSealed = true;
            _targets.Add(target);
            OnAttached(target);
            Evaluate(target);
        }

        internal void Detach(BindableObject target)
        {
            _targets.Remove(target);
            OnDetached(target);
            if (_active.Remove(target))
            {
                foreach (var s in SetterList)
                {
                    target.SetTriggerValue(s.Property, s, null, false);
                }
            }
        }

        internal abstract void OnAttached(BindableObject target);
        internal abstract void OnDetached(BindableObject target);
        internal abstract bool IsTrue(BindableObject target);

        internal void Evaluate(BindableObject target)
        {
            if (!_targets.Contains(target))
            {
                return;
            }
            var now = IsTrue(target);
            if (now == _active.Contains(target))
            {
                return;
            }
            if (now)
            {
                _active.Add(target);
                foreach (var s in SetterList)
                {
                    target.SetTriggerValue(s.Property, s, s.ValueFor(target), true);
                }
            }
            else
            {
                _active.Remove(target);
                foreach (var s in SetterList)
                {
                    target.SetTriggerValue(s.Property, s, null, false);
                }
            }
        }

        internal static bool ValueMatches(object actual, object expected)
        {
            if (Equals(actual, expected))
            {
                return true;
            }
            if (actual == null || expected == null)
            {
                return false;
            }
            if (expected is string s && !(actual is string))
            {
                if (TypeConversion.TryConvert(s, actual.GetType(), out var converted) && Equals(converted, actual))
                {
                    return true;
                }
                return string.Equals(actual.ToString(), s, StringComparison.OrdinalIgnoreCase);
            }
            return TypeConversion.TryConvert(expected, actual.GetType(), out var c2) && Equals(c2, actual);
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed partial class MultiTrigger : TriggerBase
    {
        public MultiTrigger([Parameter("TargetType")] Type targetType) : base(targetType)
        {
        }

        /// <summary>
        /// Conditions and Setters are plain lists here, so they can still be changed after the
        /// trigger is attached and IsSealed is set. Xamarin.Forms seals these lists and throws on
        /// any change made after sealing.
        /// </summary>
        public IList<Condition> Conditions { get; } = new List<Condition>();
        public IList<Setter> Setters { get; } = new List<Setter>();
        internal override IList<Setter> SetterList => Setters;

        internal override void OnAttached(BindableObject target)
        {
            foreach (var c in Conditions)
            {
                c.Changed = Evaluate;
                c.Attach(target);
            }
        }

        internal override void OnDetached(BindableObject target)
        {
            foreach (var c in Conditions)
            {
                c.Detach(target);
            }
        }

        internal override bool IsTrue(BindableObject target)
        {
            return Conditions.All(c => c.IsTrue(target));
        }
    }

    public abstract partial class Condition
    {
        internal Action<BindableObject> Changed;
        internal abstract void Attach(BindableObject target);
        internal abstract void Detach(BindableObject target);
        internal abstract bool IsTrue(BindableObject target);
    }

    public sealed partial class BindingCondition : Condition
    {
        readonly BindableProperty _bound;

        public BindingCondition()
        {
            _bound = BindableProperty.CreateAttached("Bound", typeof(object), typeof(BindingCondition), null,
                propertyChanged: (b, o, n) => Changed?.Invoke(b));
        }

        public BindingBase Binding { get; set; }
        public object Value { get; set; }

        internal override void Attach(BindableObject target)
        {
            if (Binding != null)
            {
                target.SetBinding(_bound, Binding);
            }
        }

        internal override void Detach(BindableObject target)
        {
            target.RemoveBinding(_bound);
            target.ClearValue(_bound);
        }

        internal override bool IsTrue(BindableObject target)
        {
            return TriggerBase.ValueMatches(target.GetValue(_bound), Value);
        }
    }
}

namespace Xamarin.Forms.Internals
{
    // What {DynamicResource key} yields where a value cannot be set live (e.g. a Setter's Value).
    public partial class DynamicResource
    {
        public DynamicResource(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
