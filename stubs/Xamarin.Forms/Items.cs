// Stand-in for Xamarin.Forms: cells, ListView and CarouselView; items are realized as real cells/views.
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

        public event EventHandler Tapped;

        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Height { get; set; } = -1;

        // Set on the cells a ListView made for group headers.
        public bool IsGroupHeader { get; internal set; }

        protected internal virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Empty in this stub. In Xamarin.Forms it asks the platform to re-measure the cell that is
        /// already shown, which matters in lists with uneven rows.
        /// </summary>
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
                var header = GroupHeaderTemplate != null ? MakeCell(GroupHeaderTemplate, entry) : _groupDisplay != null ? MakeLabelCell(entry, _groupDisplay) : null;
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
            var cell = content as Cell ?? new ViewCell { View = content as View ?? new Label { Text = item?.ToString() } };
            cell.BindingContext = item;
            return cell;
        }

        static Cell MakeLabelCell(object group, BindingBase binding)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, binding);
            return new ViewCell { View = label, BindingContext = group };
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

        /// <summary>
        /// This does nothing in this stub, unlike Xamarin.Forms, where it asks the platform list to
        /// scroll the item's row to the given position.
        /// </summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
        }

        /// <summary>
        /// Empty here as well, so the group argument has no effect. In Xamarin.Forms it scrolls the
        /// platform list to the item within that group.
        /// </summary>
        public void ScrollTo(object item, object group, ScrollToPosition position, bool animated)
        {
        }
    }

    public abstract partial class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = Bp<ItemsView, IEnumerable>(nameof(ItemsSource), changed: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty ItemTemplateProperty = Bp<ItemsView, DataTemplate>(nameof(ItemTemplate), changed: (b, o, n) => ((ItemsView)b).Realize());

        readonly SourceWatcher _watcher;
        List<View> _views = new List<View>();

        protected ItemsView()
        {
            _watcher = new SourceWatcher(Realize);
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        // The realized item views in order (BindingContext = item).
        public IReadOnlyList<View> ItemViews => _views;

        public override IReadOnlyList<Element> LogicalChildren => _views;

        internal void Realize()
        {
            if (_watcher == null)
            {
                return;
            }
            var old = _views.ToList();
            var now = new List<View>();
            foreach (var item in _watcher.Watch(ItemsSource, false))
            {
                now.Add(SourceWatcher.Reuse(old, item, i => CreateView(ItemTemplate, i, this)));
            }
            var gone = _views.Where(v => !now.Contains(v)).ToList();
            var added = now.Where(v => !_views.Contains(v)).ToList();
            _views = now;
            gone.ForEach(Release);
            added.ForEach(Adopt);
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

        // Header/footer: a view as is, an object through its template, or a label with its text.
        internal static Element MakeSupplement(object value, DataTemplate template, BindableObject container)
        {
            if (template != null)
            {
                return CreateView(template, value, container);
            }
            return value == null || value as string == "" ? null : value as View ?? new Label { Text = value.ToString() };
        }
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
