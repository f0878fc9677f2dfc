// Stand-in for Xamarin.Forms: the element tree (Parent, logical children, names, resources, dynamic resources, implicit styles).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public abstract partial class Element : BindableObject
    {
        /// <summary>
        /// AutomationId can be set again here with no check, unlike Xamarin.Forms, where setting it
        /// a second time throws InvalidOperationException.
        /// </summary>
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create(nameof(AutomationId), typeof(string), typeof(Element), null);
        public static readonly BindableProperty ClassIdProperty = BindableProperty.Create(nameof(ClassId), typeof(string), typeof(Element), null);

        Element _parent;
        Dictionary<BindableProperty, string> _dynamicResources;

        public string AutomationId
        {
            get { return (string)GetValue(AutomationIdProperty); }
            set { SetValue(AutomationIdProperty, value); }
        }

        public string ClassId
        {
            get { return (string)GetValue(ClassIdProperty); }
            set { SetValue(ClassIdProperty, value); }
        }

        public string StyleId { get; set; }

        public Element Parent
        {
            get { return _parent; }
            set
            {
                if (_parent == value)
                {
                    return;
                }
                OnPropertyChanging(nameof(Parent));
                _parent = value;
                OnParentSet();
                OnPropertyChanged(nameof(Parent));
            }
        }

        // The children a user sees in the tree, in order (content, layout children, list rows, header/footer, toolbar items).
        public virtual IReadOnlyList<Element> LogicalChildren => Array.Empty<Element>();

        internal override IEnumerable<BindableObject> InheritingChildren()
        {
            return LogicalChildren;
        }

        protected virtual void OnParentSet()
        {
            var ctx = _parent?.BindingContext;
            if (_parent != null || InheritedContext != null)
            {
                SetInheritedBindingContext(this, ctx);
            }
            OnResourcesChangedInTree();
        }

        protected virtual void OnChildAdded(Element child)
        {
            child.Parent = this;
        }

        protected virtual void OnChildRemoved(Element child)
        {
            if (child.Parent == this)
            {
                child.Parent = null;
            }
        }

        // Helpers for containers: set or clear the parent of a child they hold.
        internal void Adopt(Element child)
        {
            if (child != null)
            {
                OnChildAdded(child);
            }
        }

        internal void Release(Element child)
        {
            if (child != null)
            {
                OnChildRemoved(child);
            }
        }

        public IEnumerable<Element> Descendants()
        {
            foreach (var c in LogicalChildren)
            {
                yield return c;
                foreach (var d in c.Descendants())
                {
                    yield return d;
                }
            }
        }

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                var scope = NameScope.GetNameScope(e);
                if (scope != null)
                {
                    return scope.FindByName(name);
                }
            }
            return null;
        }

        // Resources: this element, its parents, then Application.Current.
        public bool TryGetResource(string key, out object value)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                var rd = e.ResourcesIfCreated;
                if (rd != null && rd.TryGetValue(key, out value))
                {
                    return true;
                }
            }
            var app = Application.Current;
            if (app != null && !IsInApp(app) && app.ResourcesIfCreated != null && app.ResourcesIfCreated.TryGetValue(key, out value))
            {
                return true;
            }
            value = null;
            return false;
        }

        bool IsInApp(Application app)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                if (e == app)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            _dynamicResources = _dynamicResources ?? new Dictionary<BindableProperty, string>();
            RemoveBinding(property);
            _dynamicResources[property] = key;
            ApplyDynamic(property, key);
        }

        public void RemoveDynamicResource(BindableProperty property)
        {
            _dynamicResources?.Remove(property);
        }

        // A value set by code or a binding replaces the dynamic resource, as in Xamarin.Forms.
        internal override void OnValueSetByUser(BindableProperty property)
        {
            RemoveDynamicResource(property);
        }

        public IReadOnlyDictionary<BindableProperty, string> DynamicResources =>
            (IReadOnlyDictionary<BindableProperty, string>)_dynamicResources ?? new Dictionary<BindableProperty, string>();

        void ApplyDynamic(BindableProperty property, string key)
        {
            if (TryGetResource(key, out var value))
            {
                if (value is Style st && property == NavigableElement.StyleProperty)
                {
                    SetLocal(property, st, false, true);
                    return;
                }
                if (TypeConversion.TryConvert(value, property.ReturnType, out var converted))
                {
                    SetLocal(property, converted, false, true);
                }
            }
        }

        // Called when resources may have changed for this element and everything below it (parent set, dictionary changed).
        internal void OnResourcesChangedInTree()
        {
            if (_dynamicResources != null)
            {
                foreach (var pair in _dynamicResources.ToList())
                {
                    ApplyDynamic(pair.Key, pair.Value);
                }
            }
            OnResourcesChanged();
            foreach (var child in InheritingChildren())
            {
                (child as Element)?.OnResourcesChangedInTree();
            }
        }

        internal virtual void OnResourcesChanged()
        {
        }

        internal virtual ResourceDictionary ResourcesIfCreated => null;
    }

    public partial class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _inner = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> _merged = new ObservableCollection<ResourceDictionary>();

        public ResourceDictionary()
        {
            _merged.CollectionChanged += (s, e) =>
            {
                foreach (ResourceDictionary d in e.NewItems ?? new ResourceDictionary[0])
                {
                    d.ValuesChanged += (o, a) => OnValuesChanged();
                }
                OnValuesChanged();
            };
        }

        public event EventHandler ValuesChanged;

        public ICollection<ResourceDictionary> MergedDictionaries => _merged;
        public ICollection<string> Keys => _inner.Keys;
        public ICollection<object> Values => _inner.Values;
        public int Count => _inner.Count;

        public object this[string key]
        {
            get => TryGetValue(key, out var value) ? value : throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            set
            {
                _inner[key] = value;
                OnValuesChanged();
            }
        }

        public void Add(string key, object value)
        {
            if (_inner.ContainsKey(key))
            {
                throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            }
            _inner.Add(key, value);
            OnValuesChanged();
        }

        // An implicit style is keyed by its target type's full name; a class style joins the list under its class.
        public void Add(Style style)
        {
            if (string.IsNullOrEmpty(style.Class))
            {
                this[style.TargetType.FullName] = style;
                return;
            }
            var key = Style.StyleClassPrefix + style.Class;
            var list = _inner.TryGetValue(key, out var old) ? (List<Style>)old : new List<Style>();
            list.Add(style);
            this[key] = list;
        }

        public void Add(ResourceDictionary mergedResourceDictionary) => MergedDictionaries.Add(mergedResourceDictionary);

        public bool ContainsKey(string key) => _inner.ContainsKey(key);

        public bool Remove(string key)
        {
            var r = _inner.Remove(key);
            OnValuesChanged();
            return r;
        }

        public void Clear()
        {
            _inner.Clear();
            OnValuesChanged();
        }

        public bool TryGetValue(string key, out object value)
        {
            if (_inner.TryGetValue(key, out value))
            {
                return true;
            }
            foreach (var d in _merged.Reverse())
            {
                if (d.TryGetValue(key, out value))
                {
                    return true;
                }
            }
            return false;
        }

        void OnValuesChanged() => ValuesChanged?.Invoke(this, EventArgs.Empty);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _inner.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed partial class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
