// Stand-in for Xamarin.Forms: data templates and template selectors.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms
{
    public partial class ElementTemplate
    {
        readonly Func<object> _loadTemplate;

        internal ElementTemplate()
        {
        }

        internal ElementTemplate(Type type)
        {
            _loadTemplate = () => Activator.CreateInstance(type);
        }

        internal ElementTemplate(Func<object> loadTemplate)
        {
            _loadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate));
        }

        /// <summary>
        /// Stays null after the type or loader constructors, which fill a separate field; in
        /// Xamarin.Forms those constructors set LoadTemplate itself.
        /// </summary>
        public Func<object> LoadTemplate { get; set; }

        public object CreateContent()
        {
            var load = LoadTemplate ?? _loadTemplate;
            if (load == null)
            {
                throw new InvalidOperationException("LoadTemplate should not be null");
            }
            var content = load();
            if (this is DataTemplate dt && content is BindableObject bo)
            {
                foreach (var pair in dt.Bindings)
                {
                    bo.SetBinding(pair.Key, pair.Value);
                }
                foreach (var pair in dt.Values)
                {
                    bo.SetValue(pair.Key, pair.Value);
                }
            }
            return content;
        }
    }

    public partial class DataTemplate : ElementTemplate
    {
        public DataTemplate()
        {
        }

        public DataTemplate(Type type) : base(type)
        {
        }

        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate)
        {
        }

        public IDictionary<BindableProperty, BindingBase> Bindings { get; } = new Dictionary<BindableProperty, BindingBase>();
        public IDictionary<BindableProperty, object> Values { get; } = new Dictionary<BindableProperty, object>();

        public void SetBinding(BindableProperty property, BindingBase binding)
        {
            Bindings[property] = binding;
        }

        public void SetValue(BindableProperty property, object value)
        {
            Values[property] = value;
        }

        // The template to use for an item: a selector chooses, a plain template is itself.
        internal static DataTemplate For(DataTemplate template, object item, BindableObject container)
        {
            var t = template;
            while (t is DataTemplateSelector sel)
            {
                t = sel.SelectTemplate(item, container);
            }
            return t;
        }
    }

    public abstract partial class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            // A selector returned by a selector is passed back unchanged here, and For keeps
            // choosing; Xamarin.Forms throws in that case instead.
            return OnSelectTemplate(item, container);
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }
}
