// Stand-in for Xamarin.Forms: layouts and content holders (no measuring: only the tree, children and their attached values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public abstract partial class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = Bp<Layout, Thickness>(nameof(Padding));
        public static readonly BindableProperty IsClippedToBoundsProperty = Bp<Layout, bool>(nameof(IsClippedToBounds));

        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }

        /// <summary>
        /// Empty here, so nothing is measured or arranged; in Xamarin.Forms this method lays the
        /// children out again at the current size.
        /// </summary>
        public void ForceLayout()
        {
        }
    }

    [ContentProperty(nameof(Children))]
    public abstract partial class Layout<T> : Layout where T : View
    {
        ElementCollection<T> _children;

        public IList<T> Children => ChildList;

        internal ElementCollection<T> ChildList
        {
            get
            {
                if (_children == null)
                {
                    _children = CreateChildren();
                    _children.CollectionChanged += (s, e) =>
                    {
                        e.OldItems?.Cast<T>().ToList().ForEach(OnRemoved);
                        e.NewItems?.Cast<T>().ToList().ForEach(OnAdded);
                    };
                }
                return _children;
            }
        }

        public override IReadOnlyList<Element> LogicalChildren => (IReadOnlyList<Element>)_children ?? Array.Empty<Element>();

        internal virtual ElementCollection<T> CreateChildren() => new ElementCollection<T>(this);

        protected virtual void OnAdded(T view)
        {
        }

        protected virtual void OnRemoved(T view)
        {
        }
    }

    public partial class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = Bp<StackLayout, StackOrientation>(nameof(Orientation), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = Bp<StackLayout, double>(nameof(Spacing), 6d);

        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public abstract partial class DefinitionCollection<T> : ObservableCollection<T> where T : BindableObject
    {
        internal DefinitionCollection()
        {
        }
    }

    public sealed partial class RowDefinitionCollection : DefinitionCollection<RowDefinition>
    {
        public RowDefinitionCollection()
        {
        }

        public RowDefinitionCollection(params RowDefinition[] definitions)
        {
            foreach (var d in definitions)
            {
                Add(d);
            }
        }
    }

    public sealed partial class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition>
    {
        public ColumnDefinitionCollection()
        {
        }

        public ColumnDefinitionCollection(params ColumnDefinition[] definitions)
        {
            foreach (var d in definitions)
            {
                Add(d);
            }
        }
    }

    public sealed partial class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = Bp<RowDefinition, GridLength>(nameof(Height), GridLength.Star);

        public RowDefinition()
        {
        }

        public RowDefinition(GridLength height)
        {
            Height = height;
        }

        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public sealed partial class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = Bp<ColumnDefinition, GridLength>(nameof(Width), GridLength.Star);

        public ColumnDefinition()
        {
        }

        public ColumnDefinition(GridLength width)
        {
            Width = width;
        }

        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    public partial class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0, validateValue: (b, v) => (int)v >= 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0, validateValue: (b, v) => (int)v >= 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1, validateValue: (b, v) => (int)v >= 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1, validateValue: (b, v) => (int)v >= 1);
        public static readonly BindableProperty RowSpacingProperty = Bp<Grid, double>(nameof(RowSpacing), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = Bp<Grid, double>(nameof(ColumnSpacing), 6d);
        public static readonly BindableProperty RowDefinitionsProperty = Bp<Grid, RowDefinitionCollection>(nameof(RowDefinitions), creator: b => new RowDefinitionCollection());
        public static readonly BindableProperty ColumnDefinitionsProperty = Bp<Grid, ColumnDefinitionCollection>(nameof(ColumnDefinitions), creator: b => new ColumnDefinitionCollection());

        public new IGridList<View> Children => (IGridList<View>)ChildList;

        public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
        public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
        public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
            void AddHorizontal(IEnumerable<View> views);
            void AddHorizontal(View view);
            void AddVertical(IEnumerable<View> views);
            void AddVertical(View view);
        }

        internal override ElementCollection<View> CreateChildren() => new GridList(this);

        sealed class GridList : ElementCollection<View>, IGridList<View>
        {
            public GridList(Grid grid) : base(grid)
            {
            }

            public void Add(View view, int left, int top)
            {
                Add(view, left, left + 1, top, top + 1);
            }

            /// <summary>
            /// Xamarin.Forms checks the arguments first and throws ArgumentOutOfRangeException when
            /// left or top is negative or right or bottom does not lie past them; this stub has no
            /// such check, so bad values reach only the validators of the Grid attached properties.
            /// </summary>
            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetColumn(view, left);
                SetRow(view, top);
                SetColumnSpan(view, right - left);
                SetRowSpan(view, bottom - top);
                Add(view);
            }

            public void AddHorizontal(IEnumerable<View> views)
            {
                foreach (var v in views)
                {
                    AddHorizontal(v);
                }
            }

            /// <summary>
            /// Unlike Xamarin.Forms, where the new view's row span reaches down to the last
            /// occupied row, this stub puts it in row 0 with a span of 1, in the first column past
            /// every child. For example, with one child at column 0 spanning rows 0 and 1, the new
            /// view lands at column 1, row 0, span 1 here, and span 2 in Xamarin.Forms.
            /// </summary>
            public void AddHorizontal(View view)
            {
                var col = Count == 0 ? 0 : this.Max(v => GetColumn(v) + GetColumnSpan(v));
                Add(view, col, 0);
            }

            public void AddVertical(IEnumerable<View> views)
            {
                foreach (var v in views)
                {
                    AddVertical(v);
                }
            }

            /// <summary>
            /// Likewise the new view takes only column 0 with a span of 1 here, in the first row
            /// below every child, whereas Xamarin.Forms spans it across every occupied column.
            /// </summary>
            public void AddVertical(View view)
            {
                var row = Count == 0 ? 0 : this.Max(v => GetRow(v) + GetRowSpan(v));
                Add(view, 0, row);
            }
        }
    }

    public partial class TemplatedView : Layout
    {
    }

    [ContentProperty(nameof(Content))]
    public partial class ContentView : TemplatedView
    {
        public static readonly BindableProperty ContentProperty = Bp<ContentView, View>(nameof(Content), changed: (b, o, n) => ((Element)b).Swap((Element)o, (Element)n));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        public override IReadOnlyList<Element> LogicalChildren => Content == null ? Array.Empty<Element>() : new Element[] { Content };
    }

    public partial class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = Bp<Frame, Color>(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty HasShadowProperty = Bp<Frame, bool>(nameof(HasShadow), true);
        public static readonly BindableProperty CornerRadiusProperty = Bp<Frame, float>(nameof(CornerRadius), -1.0f);

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public partial class RefreshView : ContentView
    {
        /// <summary>
        /// No change callback is attached, so in this stub setting IsRefreshing to true runs
        /// neither Command nor Refreshing; only SendRefreshing does both, unlike Xamarin.Forms,
        /// where turning IsRefreshing on raises them.
        /// </summary>
        public static readonly BindableProperty IsRefreshingProperty = Bp<RefreshView, bool>(nameof(IsRefreshing), false, BindingMode.TwoWay);
        public static readonly BindableProperty CommandProperty = Bp<RefreshView, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = Bp<RefreshView, object>(nameof(CommandParameter));

        public event EventHandler Refreshing;

        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        // The user pulled to refresh.
        public void SendRefreshing()
        {
            IsRefreshing = true;
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
            Refreshing?.Invoke(this, EventArgs.Empty);
        }
    }

    public partial class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y)
        {
            ScrollX = x;
            ScrollY = y;
        }

        public double ScrollX { get; }
        public double ScrollY { get; }
    }

    [ContentProperty(nameof(Content))]
    public partial class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = Bp<ScrollView, View>(nameof(Content), changed: (b, o, n) => ((Element)b).Swap((Element)o, (Element)n));
        public static readonly BindableProperty OrientationProperty = Bp<ScrollView, ScrollOrientation>(nameof(Orientation), ScrollOrientation.Vertical);

        public event EventHandler<ScrolledEventArgs> Scrolled;

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }

        public override IReadOnlyList<Element> LogicalChildren => Content == null ? Array.Empty<Element>() : new Element[] { Content };

        public Task ScrollToAsync(double x, double y, bool animated)
        {
            ScrollX = x;
            ScrollY = y;
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Xamarin.Forms scrolls to the element's position; this stub ignores element and position,
        /// leaves ScrollX and ScrollY as they are and only raises Scrolled with them.
        /// </summary>
        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated)
        {
            Scrolled?.Invoke(this, new ScrolledEventArgs(ScrollX, ScrollY));
            return Task.CompletedTask;
        }
    }

    public abstract partial class Element
    {
        // A content property changed from 'old' to 'now': move the parent link.
        internal void Swap(Element old, Element now)
        {
            Release(old);
            Adopt(now);
        }
    }

    // ItemsSource/ItemTemplate on any Layout<View>: one child per item with BindingContext = item, kept in step with the collection.
    public static partial class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b).SetSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b).Rebuild());
        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.CreateAttached("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b).Rebuild());
        static readonly BindableProperty ControllerProperty = BindableProperty.CreateAttached("BindableLayoutController", typeof(LayoutController), typeof(Layout<View>), null);

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);
        public static DataTemplateSelector GetItemTemplateSelector(BindableObject b) => (DataTemplateSelector)b.GetValue(ItemTemplateSelectorProperty);
        public static void SetItemTemplateSelector(BindableObject b, DataTemplateSelector value) => b.SetValue(ItemTemplateSelectorProperty, value);

        static LayoutController Controller(BindableObject b)
        {
            var c = (LayoutController)b.GetValue(ControllerProperty);
            if (c == null)
            {
                c = new LayoutController((Layout<View>)b);
                b.SetValue(ControllerProperty, c);
            }
            return c;
        }

        sealed class LayoutController
        {
            readonly Layout<View> _layout;
            IEnumerable _source;

            public LayoutController(Layout<View> layout)
            {
                _layout = layout;
            }

            public void SetSource(IEnumerable source)
            {
                if (_source is INotifyCollectionChanged old)
                {
                    old.CollectionChanged -= OnChanged;
                }
                _source = source;
                if (_source is INotifyCollectionChanged now)
                {
                    now.CollectionChanged += OnChanged;
                }
                Rebuild();
            }

            void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                if (UiThread.IsInvokeRequired)
                {
                    UiThread.BeginInvoke(Rebuild);
                }
                else
                {
                    Rebuild();
                }
            }

            public void Rebuild()
            {
                // With no source this stub returns and keeps whatever children are there, whereas
                // Xamarin.Forms clears the layout's children when ItemsSource becomes null.
                if (_source == null)
                {
                    return;
                }
                var template = (DataTemplate)GetItemTemplateSelector(_layout) ?? GetItemTemplate(_layout);
                var old = _layout.Children.ToList();
                var views = new List<View>();
                foreach (var item in _source.Cast<object>().ToList())
                {
                    var existing = old.FirstOrDefault(v => ReferenceEquals(v.BindingContext, item) && v.IsSet(BindableObject.BindingContextProperty));
                    if (existing != null)
                    {
                        old.Remove(existing);
                        views.Add(existing);
                        continue;
                    }
                    views.Add(ItemsView.CreateView(template, item, _layout));
                }
                _layout.Children.Clear();
                foreach (var v in views)
                {
                    _layout.Children.Add(v);
                }
            }
        }
    }
}
