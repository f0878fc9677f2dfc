// Stand-in for Xamarin.Forms: cells, menu items, ListView and the CollectionView family; items are realized as real cells/views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public abstract partial class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = Bp<Cell, bool>(nameof(IsEnabled), true);

        ElementCollection<MenuItem> _contextActions;

        public event EventHandler Tapped;

        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Height { get; set; } = -1;
        public IList<MenuItem> ContextActions => _contextActions ?? (_contextActions = new ElementCollection<MenuItem>(this));

        // Set on the cells a ListView made for group headers.
        public bool IsGroupHeader { get; internal set; }

        internal override IEnumerable<BindableObject> InheritingChildren() => base.InheritingChildren().Concat(_contextActions ?? Enumerable.Empty<BindableObject>());

        protected internal virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);

        public void ForceUpdateSize()
        {
        }
    }

    [ContentProperty(nameof(View))]
    public partial class ViewCell : Cell
    {
        View _view;

        public View View
        {
            get => _view;
            set
            {
                if (_view != value)
                {
                    Swap(_view, _view = value);
                    OnPropertyChanged();
                }
            }
        }

        public override IReadOnlyList<Element> LogicalChildren => _view == null ? Array.Empty<Element>() : new Element[] { _view };
    }

    public partial class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = Bp<TextCell, string>(nameof(Text));
        public static readonly BindableProperty DetailProperty = Bp<TextCell, string>(nameof(Detail));
        public static readonly BindableProperty TextColorProperty = Bp<TextCell, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty CommandProperty = Bp<TextCell, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = Bp<TextCell, object>(nameof(CommandParameter));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        protected internal override void OnTapped()
        {
            base.OnTapped();
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }

    public partial class ImageCell : TextCell
    {
        public static readonly BindableProperty ImageSourceProperty = Bp<ImageCell, ImageSource>(nameof(ImageSource));

        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
    }

    public abstract partial class BaseMenuItem : Element
    {
    }

    public partial class MenuItem : BaseMenuItem
    {
        public static readonly BindableProperty TextProperty = Bp<MenuItem, string>(nameof(Text));
        public static readonly BindableProperty CommandProperty = Bp<MenuItem, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = Bp<MenuItem, object>(nameof(CommandParameter));
        public static readonly BindableProperty IconImageSourceProperty = Bp<MenuItem, ImageSource>(nameof(IconImageSource));
        public static readonly BindableProperty IsEnabledProperty = Bp<MenuItem, bool>(nameof(IsEnabled), true);

        public event EventHandler Clicked;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }

        // The user chose this menu or toolbar item.
        public void Activate()
        {
            if (!IsEnabled || (Command != null && !Command.CanExecute(CommandParameter)))
            {
                return;
            }
            Command?.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public enum ToolbarItemOrder
    {
        Default,
        Primary,
        Secondary
    }

    public partial class ToolbarItem : MenuItem
    {
        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
    }

    public partial class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex)
        {
            Group = group;
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public partial class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex)
        {
            SelectedItem = selectedItem;
            SelectedItemIndex = selectedItemIndex;
        }

        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    // Follows a collection (and, when grouped, each group) that is observable; changes come to the UI thread.
    internal sealed partial class SourceWatcher
    {
        readonly Action _changed;
        readonly List<INotifyCollectionChanged> _watched = new List<INotifyCollectionChanged>();

        public SourceWatcher(Action changed)
        {
            _changed = changed;
        }

        public List<object> Watch(IEnumerable source, bool groups)
        {
            foreach (var w in _watched)
            {
                w.CollectionChanged -= OnChanged;
            }
            _watched.Clear();
            var items = source?.Cast<object>().ToList() ?? new List<object>();
            foreach (var e in groups ? items.Prepend(source) : new object[] { source })
            {
                if (e is INotifyCollectionChanged n)
                {
                    n.CollectionChanged += OnChanged;
                    _watched.Add(n);
                }
            }
            return items;
        }

        void OnChanged(object sender, NotifyCollectionChangedEventArgs e) => UiThread.Run(_changed);

        // Keeps the element already made for an item (same object, or equal value), else makes one.
        public static T Reuse<T>(List<T> old, object item, Func<object, T> make) where T : BindableObject
        {
            var found = old.FirstOrDefault(x => ReferenceEquals(x.BindingContext, item) || (item is ValueType || item is string) && Equals(x.BindingContext, item));
            if (found == null)
            {
                return make(item);
            }
            old.Remove(found);
            return found;
        }
    }

    public abstract partial class ItemsView<TVisual> : View where TVisual : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = Bp<ItemsView<TVisual>, IEnumerable>(nameof(ItemsSource), changed: (b, o, n) => ((ItemsView<TVisual>)b).Realize());
        public static readonly BindableProperty ItemTemplateProperty = Bp<ItemsView<TVisual>, DataTemplate>(nameof(ItemTemplate), changed: (b, o, n) => ((ItemsView<TVisual>)b).Realize());

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        internal abstract void Realize();
    }

    public partial class ListView : ItemsView<Cell>
    {
        public static readonly BindableProperty SelectedItemProperty = Bp<ListView, object>(nameof(SelectedItem), null, BindingMode.OneWayToSource,
            (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).IndexOf(n))));
        public static readonly BindableProperty SelectionModeProperty = Bp<ListView, ListViewSelectionMode>(nameof(SelectionMode), ListViewSelectionMode.Single);
        public static readonly BindableProperty IsGroupingEnabledProperty = Bp<ListView, bool>(nameof(IsGroupingEnabled), changed: (b, o, n) => ((ListView)b).Realize());
        public static readonly BindableProperty GroupHeaderTemplateProperty = Bp<ListView, DataTemplate>(nameof(GroupHeaderTemplate), changed: (b, o, n) => ((ListView)b).Realize());
        public static readonly BindableProperty HeaderProperty = Bp<ListView, object>(nameof(Header), changed: (b, o, n) => ((ListView)b).UpdateHeaderFooter());
        public static readonly BindableProperty HeaderTemplateProperty = Bp<ListView, DataTemplate>(nameof(HeaderTemplate), changed: (b, o, n) => ((ListView)b).UpdateHeaderFooter());
        public static readonly BindableProperty FooterProperty = Bp<ListView, object>(nameof(Footer), changed: (b, o, n) => ((ListView)b).UpdateHeaderFooter());
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = Bp<ListView, bool>(nameof(IsPullToRefreshEnabled));
        public static readonly BindableProperty IsRefreshingProperty = Bp<ListView, bool>(nameof(IsRefreshing), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = Bp<ListView, ICommand>(nameof(RefreshCommand));
        public static readonly BindableProperty RefreshControlColorProperty = Bp<ListView, Color>(nameof(RefreshControlColor), Color.Default);
        public static readonly BindableProperty HasUnevenRowsProperty = Bp<ListView, bool>(nameof(HasUnevenRows));
        public static readonly BindableProperty RowHeightProperty = Bp<ListView, int>(nameof(RowHeight), -1);
        public static readonly BindableProperty SeparatorVisibilityProperty = Bp<ListView, SeparatorVisibility>(nameof(SeparatorVisibility));

        readonly SourceWatcher _watcher;
        List<Cell> _cells = new List<Cell>();
        Element _header;
        Element _footer;
        BindingBase _groupDisplay;

        public ListView() : this(ListViewCachingStrategy.RetainElement)
        {
        }

        public ListView([Parameter("CachingStrategy")] ListViewCachingStrategy cachingStrategy)
        {
            CachingStrategy = cachingStrategy;
            _watcher = new SourceWatcher(Realize);
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler Refreshing;

        public ListViewCachingStrategy CachingStrategy { get; private set; }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public Color RefreshControlColor { get => (Color)GetValue(RefreshControlColorProperty); set => SetValue(RefreshControlColorProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }

        public BindingBase GroupDisplayBinding
        {
            get => _groupDisplay;
            set
            {
                _groupDisplay = value;
                Realize();
            }
        }

        // The realized rows in order (when grouped: each group's header cell, if any, then its items).
        public IReadOnlyList<Cell> Cells => _cells;

        // The header and footer as elements (the view given, or one made from the template), or null.
        public Element HeaderElement => _header;
        public Element FooterElement => _footer;

        public override IReadOnlyList<Element> LogicalChildren =>
            new[] { _header }.Concat(_cells).Append(_footer).Where(e => e != null).ToList();

        internal override void Realize()
        {
            if (_watcher == null)
            {
                return;
            }
            var old = _cells.Where(c => !c.IsGroupHeader).ToList();
            var now = new List<Cell>();
            foreach (var entry in _watcher.Watch(ItemsSource, IsGroupingEnabled))
            {
                if (!IsGroupingEnabled)
                {
                    now.Add(SourceWatcher.Reuse(old, entry, i => MakeCell(ItemTemplate, i)));
                    continue;
                }
                var header = GroupHeaderTemplate != null ? MakeCell(GroupHeaderTemplate, entry) : _groupDisplay != null ? MakeTextCell(entry, _groupDisplay) : null;
                if (header != null)
                {
                    header.IsGroupHeader = true;
                    now.Add(header);
                }
                foreach (var item in (entry as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                {
                    now.Add(SourceWatcher.Reuse(old, item, i => MakeCell(ItemTemplate, i)));
                }
            }
            var gone = _cells.Where(c => !now.Contains(c)).ToList();
            var added = now.Where(c => !_cells.Contains(c)).ToList();
            _cells = now;
            gone.ForEach(Release);
            added.ForEach(Adopt);
            OnPropertyChanged(nameof(Cells));
        }

        Cell MakeCell(DataTemplate template, object item)
        {
            var content = DataTemplate.For(template, item, this)?.CreateContent();
            var cell = content as Cell ?? (content is View v ? new ViewCell { View = v } : new TextCell { Text = item?.ToString() });
            cell.BindingContext = item;
            return cell;
        }

        static Cell MakeTextCell(object group, BindingBase binding)
        {
            var cell = new TextCell { BindingContext = group };
            cell.SetBinding(TextCell.TextProperty, binding);
            return cell;
        }

        void UpdateHeaderFooter()
        {
            Release(_header);
            Release(_footer);
            Adopt(_header = ItemsView.MakeSupplement(Header, HeaderTemplate, this));
            Adopt(_footer = ItemsView.MakeSupplement(Footer, null, this));
        }

        int IndexOf(object item) => _cells.Where(c => !c.IsGroupHeader).Select(c => c.BindingContext).ToList().IndexOf(item);

        // The user tapped the row showing 'item' (or the given cell): selection, then Cell.Tapped and ItemTapped.
        public void SendItemTapped(object item)
        {
            var cell = item as Cell ?? _cells.FirstOrDefault(c => !c.IsGroupHeader && Equals(c.BindingContext, item));
            item = cell?.BindingContext ?? item;
            if (cell != null && !cell.IsEnabled)
            {
                return;
            }
            if (SelectionMode != ListViewSelectionMode.None)
            {
                SetLocal(SelectedItemProperty, item, true, true);
            }
            cell?.OnTapped();
            var group = IsGroupingEnabled ? ItemsSource?.Cast<object>().FirstOrDefault(g => g is IEnumerable e && e.Cast<object>().Contains(item)) : null;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(group, item, IndexOf(item)));
        }

        // The user pulled to refresh.
        public void SendRefreshing()
        {
            if (IsPullToRefreshEnabled && IsEnabled)
            {
                BeginRefresh();
            }
        }

        public void BeginRefresh()
        {
            IsRefreshing = true;
            if (RefreshCommand != null && RefreshCommand.CanExecute(null))
            {
                RefreshCommand.Execute(null);
            }
            Refreshing?.Invoke(this, EventArgs.Empty);
        }

        public void EndRefresh() => IsRefreshing = false;

        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
        }

        public void ScrollTo(object item, object group, ScrollToPosition position, bool animated)
        {
        }
    }

    public interface IItemsLayout : System.ComponentModel.INotifyPropertyChanged
    {
    }

    public abstract partial class ItemsLayout : BindableObject, IItemsLayout
    {
        protected ItemsLayout([Parameter("Orientation")] ItemsLayoutOrientation orientation)
        {
            Orientation = orientation;
        }

        public ItemsLayoutOrientation Orientation { get; }
    }

    public partial class LinearItemsLayout : ItemsLayout
    {
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);

        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation)
        {
        }

        public double ItemSpacing { get; set; }
    }

    public abstract partial class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = Bp<ItemsView, IEnumerable>(nameof(ItemsSource), changed: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty ItemTemplateProperty = Bp<ItemsView, DataTemplate>(nameof(ItemTemplate), changed: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty EmptyViewProperty = Bp<ItemsView, object>(nameof(EmptyView), changed: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = Bp<ItemsView, ScrollBarVisibility>(nameof(VerticalScrollBarVisibility));

        readonly SourceWatcher _watcher;
        List<View> _views = new List<View>();
        Element _empty;

        protected ItemsView()
        {
            _watcher = new SourceWatcher(Realize);
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        // The realized item views in order (BindingContext = item; group headers too when grouped).
        public IReadOnlyList<View> ItemViews => _views;

        // The empty view in use (when there are no items), or null.
        public Element EmptyViewElement => _empty;

        internal virtual Element[] Supplements => new Element[2];
        internal virtual bool Grouped => false;
        internal virtual DataTemplate GroupHeader => null;

        public override IReadOnlyList<Element> LogicalChildren =>
            new[] { Supplements[0] }.Concat(_views).Append(_empty).Append(Supplements[1]).Where(e => e != null).ToList();

        internal void Realize()
        {
            if (_watcher == null)
            {
                return;
            }
            var old = _views.ToList();
            var now = new List<View>();
            foreach (var entry in _watcher.Watch(ItemsSource, Grouped))
            {
                if (!Grouped)
                {
                    now.Add(SourceWatcher.Reuse(old, entry, i => CreateView(ItemTemplate, i, this)));
                    continue;
                }
                if (GroupHeader != null)
                {
                    now.Add(CreateView(GroupHeader, entry, this));
                }
                foreach (var item in (entry as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                {
                    now.Add(SourceWatcher.Reuse(old, item, i => CreateView(ItemTemplate, i, this)));
                }
            }
            var gone = _views.Where(v => !now.Contains(v)).ToList();
            var added = now.Where(v => !_views.Contains(v)).ToList();
            _views = now;
            gone.ForEach(Release);
            added.ForEach(Adopt);
            Release(_empty);
            Adopt(_empty = now.Count == 0 ? MakeSupplement(EmptyView, null, this) : null);
            OnItemsRealized();
            OnPropertyChanged(nameof(ItemViews));
        }

        internal virtual void OnItemsRealized()
        {
        }

        // The view for one item: the template's content (a ViewCell gives its View), else a label with the item's text.
        internal static View CreateView(DataTemplate template, object item, BindableObject container)
        {
            var content = DataTemplate.For(template, item, container)?.CreateContent();
            var view = content as View;
            if (content is ViewCell vc)
            {
                view = vc.View;
                vc.View = null;
            }
            view = view ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            return view;
        }

        // Header/footer/empty view: a view as is, an object through its template, or a label with its text.
        internal static Element MakeSupplement(object value, DataTemplate template, BindableObject container)
        {
            if (template != null)
            {
                return CreateView(template, value, container);
            }
            return value == null || value as string == "" ? null : value as View ?? new Label { Text = value.ToString() };
        }

        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
        }

        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
        }
    }

    public partial class StructuredItemsView : ItemsView
    {
        public static readonly BindableProperty HeaderProperty = Bp<StructuredItemsView, object>(nameof(Header), changed: (b, o, n) => ((StructuredItemsView)b).Update());
        public static readonly BindableProperty FooterProperty = Bp<StructuredItemsView, object>(nameof(Footer), changed: (b, o, n) => ((StructuredItemsView)b).Update());
        public static readonly BindableProperty ItemsLayoutProperty = Bp<StructuredItemsView, IItemsLayout>(nameof(ItemsLayout), LinearItemsLayout.Vertical);

        readonly Element[] _supplements = new Element[2];

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public Element HeaderElement => _supplements[0];
        public Element FooterElement => _supplements[1];

        internal override Element[] Supplements => _supplements;

        void Update()
        {
            Release(_supplements[0]);
            Release(_supplements[1]);
            Adopt(_supplements[0] = MakeSupplement(Header, null, this));
            Adopt(_supplements[1] = MakeSupplement(Footer, null, this));
        }
    }

    public partial class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection)
        {
            PreviousSelection = previousSelection;
            CurrentSelection = currentSelection;
        }

        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }

    public partial class SelectableItemsView : StructuredItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = Bp<SelectableItemsView, SelectionMode>(nameof(SelectionMode));
        public static readonly BindableProperty SelectedItemProperty = Bp<SelectableItemsView, object>(nameof(SelectedItem), null, BindingMode.TwoWay,
            (b, o, n) => ((SelectableItemsView)b).OnSelected(o, n));
        public static readonly BindableProperty SelectionChangedCommandProperty = Bp<SelectableItemsView, ICommand>(nameof(SelectionChangedCommand));

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }

        void OnSelected(object old, object now)
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, now == null ? new object[0] : new[] { now }));
            if (SelectionChangedCommand?.CanExecute(null) == true)
            {
                SelectionChangedCommand.Execute(null);
            }
        }

        // The user tapped the item view showing 'item' (selects it when selection is on).
        public void SendItemTapped(object item)
        {
            if (SelectionMode != SelectionMode.None)
            {
                SelectedItem = item;
            }
        }
    }

    public partial class GroupableItemsView : SelectableItemsView
    {
        public static readonly BindableProperty IsGroupedProperty = Bp<GroupableItemsView, bool>(nameof(IsGrouped), changed: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty GroupHeaderTemplateProperty = Bp<GroupableItemsView, DataTemplate>(nameof(GroupHeaderTemplate), changed: (b, o, n) => ((ItemsView)b).Realize());

        public bool IsGrouped { get => (bool)GetValue(IsGroupedProperty); set => SetValue(IsGroupedProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }

        internal override bool Grouped => IsGrouped;
        internal override DataTemplate GroupHeader => GroupHeaderTemplate;
    }

    public partial class CollectionView : GroupableItemsView
    {
    }

    public partial class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(int previousPosition, int currentPosition)
        {
            PreviousPosition = previousPosition;
            CurrentPosition = currentPosition;
        }

        public int PreviousPosition { get; }
        public int CurrentPosition { get; }
    }

    public partial class CurrentItemChangedEventArgs : EventArgs
    {
        public CurrentItemChangedEventArgs(object previousItem, object currentItem)
        {
            PreviousItem = previousItem;
            CurrentItem = currentItem;
        }

        public object PreviousItem { get; }
        public object CurrentItem { get; }
    }

    // Xamarin.Forms' own CarouselView: Position and CurrentItem follow each other; the phone sets Position.
    public partial class CarouselView : ItemsView
    {
        public static readonly BindableProperty PositionProperty = Bp<CarouselView, int>(nameof(Position), 0, BindingMode.TwoWay, (b, o, n) => ((CarouselView)b).OnPosition((int)o, (int)n));
        public static readonly BindableProperty CurrentItemProperty = Bp<CarouselView, object>(nameof(CurrentItem), null, BindingMode.TwoWay, (b, o, n) => ((CarouselView)b).OnCurrentItem(o, n));

        bool _syncing;

        public event EventHandler<PositionChangedEventArgs> PositionChanged;
        public event EventHandler<CurrentItemChangedEventArgs> CurrentItemChanged;

        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public bool Loop { get; set; } = true;

        List<object> Items => ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        internal override void OnItemsRealized()
        {
            var items = Items;
            if (items.Count > 0 && !items.Contains(CurrentItem))
            {
                _syncing = true;
                var p = Math.Min(Math.Max(0, Position), items.Count - 1);
                SetLocal(PositionProperty, p, false, true);
                SetLocal(CurrentItemProperty, items[p], false, true);
                _syncing = false;
            }
        }

        void OnPosition(int old, int now)
        {
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(old, now));
            var items = Items;
            if (!_syncing && now >= 0 && now < items.Count)
            {
                _syncing = true;
                CurrentItem = items[now];
                _syncing = false;
            }
        }

        void OnCurrentItem(object old, object now)
        {
            CurrentItemChanged?.Invoke(this, new CurrentItemChangedEventArgs(old, now));
            var i = Items.IndexOf(now);
            if (!_syncing && i >= 0)
            {
                _syncing = true;
                Position = i;
                _syncing = false;
            }
        }
    }
}
