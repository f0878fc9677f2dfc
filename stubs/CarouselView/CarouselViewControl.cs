// Stand-in for CarouselView.FormsPlugin.Abstractions: a carousel that realizes the view of its current item from the item template.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum IndicatorsShape
    {
        Circle
    }

    public partial class CarouselViewControl : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null, propertyChanged: SourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl), null, propertyChanged: (b, o, n) => ((CarouselViewControl)b).Realize());
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CarouselViewControl)b).Realize());
        public static readonly BindableProperty IndicatorsShapeProperty = BindableProperty.Create(nameof(IndicatorsShape), typeof(IndicatorsShape), typeof(CarouselViewControl), IndicatorsShape.Circle);

        View current;

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public int Position { get { return (int)GetValue(PositionProperty); } set { SetValue(PositionProperty, value); } }
        public IndicatorsShape IndicatorsShape { get { return (IndicatorsShape)GetValue(IndicatorsShapeProperty); } set { SetValue(IndicatorsShapeProperty, value); } }

        // Stand-in only: the number of items and the realized view of the item at Position (null when there is none).
        public int Count => ItemsSource?.Cast<object>().Count() ?? 0;
        public View CurrentView => current;

        public override IReadOnlyList<Element> LogicalChildren => current == null ? Array.Empty<Element>() : new Element[] { current };

        static void SourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var c = (CarouselViewControl)bindable;
            if (oldValue is INotifyCollectionChanged o)
            {
                o.CollectionChanged -= c.ItemsChanged;
            }
            if (newValue is INotifyCollectionChanged n)
            {
                n.CollectionChanged += c.ItemsChanged;
            }
            c.Realize();
        }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Realize();
        }

        void Realize()
        {
            object item = ItemsSource?.Cast<object>().ElementAtOrDefault(Position);
            DataTemplate t = ItemTemplate is DataTemplateSelector s ? s.SelectTemplate(item, this) : ItemTemplate;
            if (current != null)
            {
                OnChildRemoved(current);
            }
            // Only the item at Position ever gets a view and becomes a logical child, unlike the
            // plugin, which also keeps views for the neighbouring pages; a Position past the end
            // of the items shows nothing.
            current = item == null || t == null ? null : t.CreateContent() as View;
            if (current != null)
            {
                OnChildAdded(current);
                current.BindingContext = item;
            }
        }
    }
}
