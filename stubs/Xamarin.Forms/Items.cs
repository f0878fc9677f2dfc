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
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);

        ElementCollection<MenuItem> _contextActions;

        public event EventHandler Tapped;
        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public double Height { get; set; } = -1;
        public double RenderHeight => Height;
        public bool HasContextActions => _contextActions != null && _contextActions.Count > 0;
        public IList<MenuItem> ContextActions => _contextActions ?? (_contextActions = new ElementCollection<MenuItem>(this));

        // Set on the cells a ListView made for group headers.
        public bool IsGroupHeader { get; internal set; }

        internal override IEnumerable<BindableObject> InheritingChildren()
        {
            return _contextActions == null ? base.InheritingChildren() : base.InheritingChildren().Concat(_contextActions);
        }

        protected internal virtual void OnTapped()
        {
            Tapped?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnAppearing()
        {
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnDisappearing()
        {
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        internal void SendAppearing()
        {
            OnAppearing();
        }

        internal void SendDisappearing()
        {
            OnDisappearing();
        }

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
            get { return _view; }
            set
            {
                if (_view == value)
                {
                    return;
                }
                OnPropertyChanging();
                Release(_view);
                _view = value;
                Adopt(value);
                OnPropertyChanged();
            }
        }

        public override IReadOnlyList<Element> LogicalChildren => _view == null ? Array.Empty<Element>() : new Element[] { _view };
    }

    public partial class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = Props.Text<TextCell>();
        public static readonly BindableProperty DetailProperty = Props.Text<TextCell>(nameof(Detail));
        public static readonly BindableProperty TextColorProperty = Props.Color<TextCell>(nameof(TextColor));
        public static readonly BindableProperty DetailColorProperty = Props.Color<TextCell>(nameof(DetailColor));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TextCell), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TextCell), null);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public string Detail { get { return (string)GetValue(DetailProperty); } set { SetValue(DetailProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public Color DetailColor { get { return (Color)GetValue(DetailColorProperty); } set { SetValue(DetailColorProperty, value); } }
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }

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
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(ImageCell), null);

        public ImageSource ImageSource { get { return (ImageSource)GetValue(ImageSourceProperty); } set { SetValue(ImageSourceProperty, value); } }
    }

    public abstract partial class BaseMenuItem : Element
    {
    }

    public partial class MenuItem : BaseMenuItem
    {
        public static readonly BindableProperty TextProperty = Props.Text<MenuItem>();
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuItem), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MenuItem), null);
        public static readonly BindableProperty IsDestructiveProperty = BindableProperty.Create(nameof(IsDestructive), typeof(bool), typeof(MenuItem), false);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(MenuItem), null);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(MenuItem), true);

        public event EventHandler Clicked;

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public bool IsDestructive { get { return (bool)GetValue(IsDestructiveProperty); } set { SetValue(IsDestructiveProperty, value); } }
        public ImageSource IconImageSource { get { return (ImageSource)GetValue(IconImageSourceProperty); } set { SetValue(IconImageSourceProperty, value); } }
        public FileImageSource Icon { get { return IconImageSource as FileImageSource; } set { IconImageSource = value; } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }

        // The user chose this menu or toolbar item.
        public void Activate()
        {
            if (!IsEnabled)
            {
                return;
            }
            if (Command != null)
            {
                if (!Command.CanExecute(CommandParameter))
                {
                    return;
                }
                Command.Execute(CommandParameter);
            }
            OnClicked();
        }

        protected virtual void OnClicked()
        {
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
        public ToolbarItem()
        {
        }

        public ToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
        {
            Text = name;
            if (!string.IsNullOrEmpty(icon))
            {
                IconImageSource = ImageSource.FromFile(icon);
            }
            if (activated != null)
            {
                Clicked += (s, e) => activated();
            }
            Order = order;
            Priority = priority;
        }

        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
        public string Name { get { return Text; } set { Text = value; } }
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

    public partial class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item, int itemIndex)
        {
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Item { get; }
        public int ItemIndex { get; }
    }

    // Follows a collection and, when it is observable, its changes (marshalled to the UI thread).
    internal sealed partial class SourceWatcher
    {
        readonly Action _changed;
        readonly List<INotifyCollectionChanged> _watched = new List<INotifyCollectionChanged>();

        public SourceWatcher(Action changed)
        {
            _changed = changed;
        }

        public void Watch(IEnumerable source, bool groups)
        {
            foreach (var w in _watched)
            {
                w.CollectionChanged -= OnChanged;
            }
            _watched.Clear();
            Add(source);
            if (groups && source != null)
            {
                foreach (var g in source)
                {
                    if (!(g is string))
                    {
                        Add(g as IEnumerable);
                    }
                }
            }
        }

        void Add(IEnumerable e)
        {
            if (e is INotifyCollectionChanged n)
            {
                n.CollectionChanged += OnChanged;
                _watched.Add(n);
            }
        }

        void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (UiThread.IsInvokeRequired)
            {
                UiThread.BeginInvoke(_changed);
            }
            else
            {
                _changed();
            }
        }
    }

    public abstract partial class ItemsView<TVisual> : View where TVisual : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView<TVisual>), null,
            propertyChanged: (b, o, n) => ((ItemsView<TVisual>)b).ItemsChanged());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView<TVisual>), null,
            propertyChanged: (b, o, n) => ((ItemsView<TVisual>)b).ItemsChanged());

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }

        internal abstract void ItemsChanged();
    }

    public partial class ListView : ItemsView<Cell>
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).IndexOf(n))));
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(ListViewSelectionMode), typeof(ListView), ListViewSelectionMode.Single);
        public static readonly BindableProperty IsGroupingEnabledProperty = BindableProperty.Create(nameof(IsGroupingEnabled), typeof(bool), typeof(ListView), false,
            propertyChanged: (b, o, n) => ((ListView)b).ItemsChanged());
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).ItemsChanged());
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).UpdateHeaderFooter());
        public static readonly BindableProperty HeaderTemplateProperty = BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).UpdateHeaderFooter());
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).UpdateHeaderFooter());
        public static readonly BindableProperty FooterTemplateProperty = BindableProperty.Create(nameof(FooterTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).UpdateHeaderFooter());
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(ListView), null);
        public static readonly BindableProperty RefreshControlColorProperty = Props.Color<ListView>(nameof(RefreshControlColor));
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ListView), -1);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);
        public static readonly BindableProperty SeparatorColorProperty = Props.Color<ListView>(nameof(SeparatorColor));
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ListView), ScrollBarVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ListView), ScrollBarVisibility.Default);

        readonly SourceWatcher _watcher;
        List<Cell> _cells = new List<Cell>();
        Element _header;
        Element _footer;
        BindingBase _groupDisplay;
        BindingBase _groupShortName;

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
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;
        public event EventHandler<ItemVisibilityEventArgs> ItemDisappearing;
        public event EventHandler Refreshing;
        public event EventHandler<ScrolledEventArgs> Scrolled;

        public ListViewCachingStrategy CachingStrategy { get; private set; }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public ListViewSelectionMode SelectionMode { get { return (ListViewSelectionMode)GetValue(SelectionModeProperty); } set { SetValue(SelectionModeProperty, value); } }
        public bool IsGroupingEnabled { get { return (bool)GetValue(IsGroupingEnabledProperty); } set { SetValue(IsGroupingEnabledProperty, value); } }
        public DataTemplate GroupHeaderTemplate { get { return (DataTemplate)GetValue(GroupHeaderTemplateProperty); } set { SetValue(GroupHeaderTemplateProperty, value); } }
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public DataTemplate HeaderTemplate { get { return (DataTemplate)GetValue(HeaderTemplateProperty); } set { SetValue(HeaderTemplateProperty, value); } }
        public object Footer { get { return GetValue(FooterProperty); } set { SetValue(FooterProperty, value); } }
        public DataTemplate FooterTemplate { get { return (DataTemplate)GetValue(FooterTemplateProperty); } set { SetValue(FooterTemplateProperty, value); } }
        public bool IsPullToRefreshEnabled { get { return (bool)GetValue(IsPullToRefreshEnabledProperty); } set { SetValue(IsPullToRefreshEnabledProperty, value); } }
        public bool IsRefreshing { get { return (bool)GetValue(IsRefreshingProperty); } set { SetValue(IsRefreshingProperty, value); } }
        public ICommand RefreshCommand { get { return (ICommand)GetValue(RefreshCommandProperty); } set { SetValue(RefreshCommandProperty, value); } }
        public Color RefreshControlColor { get { return (Color)GetValue(RefreshControlColorProperty); } set { SetValue(RefreshControlColorProperty, value); } }
        public bool HasUnevenRows { get { return (bool)GetValue(HasUnevenRowsProperty); } set { SetValue(HasUnevenRowsProperty, value); } }
        public int RowHeight { get { return (int)GetValue(RowHeightProperty); } set { SetValue(RowHeightProperty, value); } }
        public SeparatorVisibility SeparatorVisibility { get { return (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); } set { SetValue(SeparatorVisibilityProperty, value); } }
        public Color SeparatorColor { get { return (Color)GetValue(SeparatorColorProperty); } set { SetValue(SeparatorColorProperty, value); } }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); } set { SetValue(HorizontalScrollBarVisibilityProperty, value); } }
        public ScrollBarVisibility VerticalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); } set { SetValue(VerticalScrollBarVisibilityProperty, value); } }

        public BindingBase GroupDisplayBinding
        {
            get { return _groupDisplay; }
            set
            {
                _groupDisplay = value;
                ItemsChanged();
            }
        }

        public BindingBase GroupShortNameBinding
        {
            get { return _groupShortName; }
            set { _groupShortName = value; }
        }

        // The realized rows in order (with grouping: each group's header cell, when there is one, then its items).
        public IReadOnlyList<Cell> Cells => _cells;

        // The header and footer as elements (a view given directly, or made from the template), or null.
        public Element HeaderElement => _header;
        public Element FooterElement => _footer;

        public override IReadOnlyList<Element> LogicalChildren
        {
            get
            {
                var all = new List<Element>();
                if (_header != null)
                {
                    all.Add(_header);
                }
                all.AddRange(_cells);
                if (_footer != null)
                {
                    all.Add(_footer);
                }
                return all;
            }
        }

        internal override void ItemsChanged()
        {
            _watcher?.Watch(ItemsSource, IsGroupingEnabled);
            Realize();
        }

        void Realize()
        {
            if (_watcher == null)
            {
                return;
            }
            _watcher.Watch(ItemsSource, IsGroupingEnabled);
            var old = _cells;
            var now = new List<Cell>();
            var source = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            foreach (var entry in source)
            {
                if (!IsGroupingEnabled)
                {
                    now.Add(Reuse(old, entry) ?? MakeCell(ItemTemplate, entry));
                    continue;
                }
                var header = GroupHeaderTemplate != null ? MakeCell(GroupHeaderTemplate, entry)
                    : _groupDisplay != null ? MakeTextCell(entry, _groupDisplay) : null;
                if (header != null)
                {
                    header.IsGroupHeader = true;
                    now.Add(header);
                }
                foreach (var item in (entry as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                {
                    now.Add(Reuse(old, item) ?? MakeCell(ItemTemplate, item));
                }
            }
            _cells = now;
            foreach (var c in old.Where(c => !now.Contains(c)))
            {
                c.SendDisappearing();
                Release(c);
                ItemDisappearing?.Invoke(this, new ItemVisibilityEventArgs(c.BindingContext, -1));
            }
            var index = 0;
            foreach (var c in now)
            {
                if (!old.Contains(c))
                {
                    Adopt(c);
                    c.SendAppearing();
                    if (!c.IsGroupHeader)
                    {
                        ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(c.BindingContext, index));
                    }
                }
                if (!c.IsGroupHeader)
                {
                    index++;
                }
            }
            OnPropertyChanged(nameof(Cells));
        }

        static Cell Reuse(List<Cell> old, object item)
        {
            var c = old.FirstOrDefault(x => !x.IsGroupHeader && (ReferenceEquals(x.BindingContext, item) || (item is ValueType || item is string) && Equals(x.BindingContext, item)));
            if (c != null)
            {
                old.Remove(c);
                old.Add(c);
            }
            return c;
        }

        Cell MakeCell(DataTemplate template, object item)
        {
            var t = DataTemplate.For(template, item, this);
            var content = t?.CreateContent();
            var cell = content as Cell ?? (content is View v ? new ViewCell { View = v } : null);
            if (cell == null)
            {
                cell = new TextCell { Text = item?.ToString() };
            }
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
            _header = ItemsView.MakeSupplement(Header, HeaderTemplate, this);
            _footer = ItemsView.MakeSupplement(Footer, FooterTemplate, this);
            Adopt(_header);
            Adopt(_footer);
        }

        int IndexOf(object item)
        {
            var items = _cells.Where(c => !c.IsGroupHeader).Select(c => c.BindingContext).ToList();
            return items.IndexOf(item);
        }

        // The user tapped the row showing 'item' (or the given cell): selection, then Cell.Tapped and ItemTapped.
        public void SendItemTapped(object item)
        {
            var cell = item as Cell ?? _cells.FirstOrDefault(c => !c.IsGroupHeader && Equals(c.BindingContext, item));
            if (cell != null)
            {
                item = cell.BindingContext;
            }
            if (cell != null && !cell.IsEnabled)
            {
                return;
            }
            if (SelectionMode != ListViewSelectionMode.None)
            {
                SetLocal(SelectedItemProperty, item, true, true);
            }
            cell?.OnTapped();
            object group = null;
            if (IsGroupingEnabled && ItemsSource != null)
            {
                group = ItemsSource.Cast<object>().FirstOrDefault(g => g is IEnumerable e && e.Cast<object>().Contains(item));
            }
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(group, item, IndexOf(item)));
        }

        // The user pulled to refresh.
        public void SendRefreshing()
        {
            if (!IsPullToRefreshEnabled || !IsEnabled)
            {
                return;
            }
            BeginRefresh();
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

        public void EndRefresh()
        {
            IsRefreshing = false;
        }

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
        public SnapPointsAlignment SnapPointsAlignment { get; set; }
        public SnapPointsType SnapPointsType { get; set; }
    }

    public enum SnapPointsAlignment
    {
        Start,
        Center,
        End
    }

    public enum SnapPointsType
    {
        None,
        Mandatory,
        MandatorySingle
    }

    public partial class LinearItemsLayout : ItemsLayout
    {
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
        public static readonly IItemsLayout CarouselVertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout CarouselDefault = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);

        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation)
        {
        }

        public double ItemSpacing { get; set; }
    }

    public partial class GridItemsLayout : ItemsLayout
    {
        public GridItemsLayout(ItemsLayoutOrientation orientation) : base(orientation)
        {
        }

        public GridItemsLayout(int span, ItemsLayoutOrientation orientation) : base(orientation)
        {
            Span = span;
        }

        public int Span { get; set; } = 1;
        public double VerticalItemSpacing { get; set; }
        public double HorizontalItemSpacing { get; set; }
    }

    public partial class ItemsViewScrolledEventArgs : EventArgs
    {
        public double HorizontalDelta { get; set; }
        public double VerticalDelta { get; set; }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public int FirstVisibleItemIndex { get; set; }
        public int CenterItemIndex { get; set; }
        public int LastVisibleItemIndex { get; set; }
    }

    public abstract partial class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty EmptyViewProperty = BindableProperty.Create(nameof(EmptyView), typeof(object), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty EmptyViewTemplateProperty = BindableProperty.Create(nameof(EmptyViewTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);
        public static readonly BindableProperty RemainingItemsThresholdProperty = BindableProperty.Create(nameof(RemainingItemsThreshold), typeof(int), typeof(ItemsView), -1);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandProperty = BindableProperty.Create(nameof(RemainingItemsThresholdReachedCommand), typeof(ICommand), typeof(ItemsView), null);

        readonly SourceWatcher _watcher;
        List<View> _views = new List<View>();
        Element _empty;

        protected ItemsView()
        {
            _watcher = new SourceWatcher(Realize);
        }

        public event EventHandler<ItemsViewScrolledEventArgs> Scrolled;
        public event EventHandler RemainingItemsThresholdReached;

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public object EmptyView { get { return GetValue(EmptyViewProperty); } set { SetValue(EmptyViewProperty, value); } }
        public DataTemplate EmptyViewTemplate { get { return (DataTemplate)GetValue(EmptyViewTemplateProperty); } set { SetValue(EmptyViewTemplateProperty, value); } }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); } set { SetValue(HorizontalScrollBarVisibilityProperty, value); } }
        public ScrollBarVisibility VerticalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); } set { SetValue(VerticalScrollBarVisibilityProperty, value); } }
        public int RemainingItemsThreshold { get { return (int)GetValue(RemainingItemsThresholdProperty); } set { SetValue(RemainingItemsThresholdProperty, value); } }
        public ICommand RemainingItemsThresholdReachedCommand { get { return (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty); } set { SetValue(RemainingItemsThresholdReachedCommandProperty, value); } }

        // The realized item views in order (each with BindingContext = its item; group headers too when grouped).
        public IReadOnlyList<View> ItemViews => _views;

        // The empty view in use (when there are no items), or null.
        public Element EmptyViewElement => _empty;

        internal virtual IEnumerable<Element> Before => Enumerable.Empty<Element>();
        internal virtual IEnumerable<Element> After => Enumerable.Empty<Element>();

        public override IReadOnlyList<Element> LogicalChildren
        {
            get
            {
                var all = Before.ToList();
                all.AddRange(_views);
                if (_empty != null)
                {
                    all.Add(_empty);
                }
                all.AddRange(After);
                return all;
            }
        }

        internal virtual bool Grouped => false;
        internal virtual DataTemplate GroupHeader => null;

        internal void Realize()
        {
            if (_watcher == null)
            {
                return;
            }
            _watcher.Watch(ItemsSource, Grouped);
            var old = _views;
            var now = new List<View>();
            foreach (var entry in ItemsSource?.Cast<object>().ToList() ?? new List<object>())
            {
                if (Grouped)
                {
                    if (GroupHeader != null)
                    {
                        now.Add(CreateView(GroupHeader, entry, this));
                    }
                    foreach (var item in (entry as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                    {
                        now.Add(Reuse(old, item) ?? CreateView(ItemTemplate, item, this));
                    }
                    continue;
                }
                now.Add(Reuse(old, entry) ?? CreateView(ItemTemplate, entry, this));
            }
            _views = now;
            foreach (var v in old.Where(v => !now.Contains(v)))
            {
                Release(v);
            }
            foreach (var v in now.Where(v => !old.Contains(v)))
            {
                Adopt(v);
            }
            Release(_empty);
            _empty = now.Count == 0 ? MakeSupplement(EmptyView, EmptyViewTemplate, this) : null;
            Adopt(_empty);
            OnItemsRealized();
            OnPropertyChanged(nameof(ItemViews));
        }

        internal virtual void OnItemsRealized()
        {
        }

        static View Reuse(List<View> old, object item)
        {
            var v = old.FirstOrDefault(x => ReferenceEquals(x.BindingContext, item) || (item is ValueType || item is string) && Equals(x.BindingContext, item));
            if (v != null)
            {
                old.Remove(v);
                old.Add(v);
            }
            return v;
        }

        // Makes the view for one item: the template's content (a ViewCell gives its View), else a label with the item's text.
        internal static View CreateView(DataTemplate template, object item, BindableObject container)
        {
            var content = DataTemplate.For(template, item, container)?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (content is ViewCell vc)
            {
                vc.View = null;
            }
            view = view ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            return view;
        }

        // Header/footer/empty view: a view as is, an object through its template, or a label with its text.
        internal static Element MakeSupplement(object value, DataTemplate template, BindableObject container)
        {
            if (value == null && template == null)
            {
                return null;
            }
            if (template != null)
            {
                return CreateView(template, value, container);
            }
            if (value is View v)
            {
                return v;
            }
            return value is string s && s.Length == 0 ? null : new Label { Text = value.ToString() };
        }

        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
            Scrolled?.Invoke(this, new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = index, CenterItemIndex = index, LastVisibleItemIndex = index });
        }

        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
            var list = ItemsSource?.Cast<object>().ToList();
            ScrollTo(list?.IndexOf(item) ?? -1, -1, position, animate);
        }

        public void SendRemainingItemsThresholdReached()
        {
            RemainingItemsThresholdReached?.Invoke(this, EventArgs.Empty);
            if (RemainingItemsThresholdReachedCommand != null && RemainingItemsThresholdReachedCommand.CanExecute(null))
            {
                RemainingItemsThresholdReachedCommand.Execute(null);
            }
        }
    }

    public partial class StructuredItemsView : ItemsView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(StructuredItemsView), null,
            propertyChanged: (b, o, n) => ((StructuredItemsView)b).UpdateSupplements());
        public static readonly BindableProperty HeaderTemplateProperty = BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(StructuredItemsView), null,
            propertyChanged: (b, o, n) => ((StructuredItemsView)b).UpdateSupplements());
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(StructuredItemsView), null,
            propertyChanged: (b, o, n) => ((StructuredItemsView)b).UpdateSupplements());
        public static readonly BindableProperty FooterTemplateProperty = BindableProperty.Create(nameof(FooterTemplate), typeof(DataTemplate), typeof(StructuredItemsView), null,
            propertyChanged: (b, o, n) => ((StructuredItemsView)b).UpdateSupplements());
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(IItemsLayout), typeof(StructuredItemsView), LinearItemsLayout.Vertical);
        public static readonly BindableProperty ItemSizingStrategyProperty = BindableProperty.Create(nameof(ItemSizingStrategy), typeof(ItemSizingStrategy), typeof(StructuredItemsView), ItemSizingStrategy.MeasureAllItems);

        Element _header;
        Element _footer;

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public DataTemplate HeaderTemplate { get { return (DataTemplate)GetValue(HeaderTemplateProperty); } set { SetValue(HeaderTemplateProperty, value); } }
        public object Footer { get { return GetValue(FooterProperty); } set { SetValue(FooterProperty, value); } }
        public DataTemplate FooterTemplate { get { return (DataTemplate)GetValue(FooterTemplateProperty); } set { SetValue(FooterTemplateProperty, value); } }
        public IItemsLayout ItemsLayout { get { return (IItemsLayout)GetValue(ItemsLayoutProperty); } set { SetValue(ItemsLayoutProperty, value); } }
        public ItemSizingStrategy ItemSizingStrategy { get { return (ItemSizingStrategy)GetValue(ItemSizingStrategyProperty); } set { SetValue(ItemSizingStrategyProperty, value); } }
        public Element HeaderElement => _header;
        public Element FooterElement => _footer;

        internal override IEnumerable<Element> Before => _header == null ? Enumerable.Empty<Element>() : new[] { _header };
        internal override IEnumerable<Element> After => _footer == null ? Enumerable.Empty<Element>() : new[] { _footer };

        void UpdateSupplements()
        {
            Release(_header);
            Release(_footer);
            _header = MakeSupplement(Header, HeaderTemplate, this);
            _footer = MakeSupplement(Footer, FooterTemplate, this);
            Adopt(_header);
            Adopt(_footer);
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
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SelectableItemsView), SelectionMode.None);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SelectableItemsView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SelectableItemsView)b).OnSelected(o, n));
        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems), typeof(IList<object>), typeof(SelectableItemsView), null,
            BindingMode.OneWay, defaultValueCreator: b => new List<object>());
        public static readonly BindableProperty SelectionChangedCommandProperty = BindableProperty.Create(nameof(SelectionChangedCommand), typeof(ICommand), typeof(SelectableItemsView), null);
        public static readonly BindableProperty SelectionChangedCommandParameterProperty = BindableProperty.Create(nameof(SelectionChangedCommandParameter), typeof(object), typeof(SelectableItemsView), null);

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public SelectionMode SelectionMode { get { return (SelectionMode)GetValue(SelectionModeProperty); } set { SetValue(SelectionModeProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public IList<object> SelectedItems { get { return (IList<object>)GetValue(SelectedItemsProperty); } set { SetValue(SelectedItemsProperty, value); } }
        public ICommand SelectionChangedCommand { get { return (ICommand)GetValue(SelectionChangedCommandProperty); } set { SetValue(SelectionChangedCommandProperty, value); } }
        public object SelectionChangedCommandParameter { get { return GetValue(SelectionChangedCommandParameterProperty); } set { SetValue(SelectionChangedCommandParameterProperty, value); } }

        void OnSelected(object old, object now)
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, now == null ? new object[0] : new[] { now }));
            var cmd = SelectionChangedCommand;
            if (cmd != null && cmd.CanExecute(SelectionChangedCommandParameter))
            {
                cmd.Execute(SelectionChangedCommandParameter);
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
        public static readonly BindableProperty IsGroupedProperty = BindableProperty.Create(nameof(IsGrouped), typeof(bool), typeof(GroupableItemsView), false,
            propertyChanged: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(GroupableItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty GroupFooterTemplateProperty = BindableProperty.Create(nameof(GroupFooterTemplate), typeof(DataTemplate), typeof(GroupableItemsView), null);

        public bool IsGrouped { get { return (bool)GetValue(IsGroupedProperty); } set { SetValue(IsGroupedProperty, value); } }
        public DataTemplate GroupHeaderTemplate { get { return (DataTemplate)GetValue(GroupHeaderTemplateProperty); } set { SetValue(GroupHeaderTemplateProperty, value); } }
        public DataTemplate GroupFooterTemplate { get { return (DataTemplate)GetValue(GroupFooterTemplateProperty); } set { SetValue(GroupFooterTemplateProperty, value); } }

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

    // Xamarin.Forms' own CarouselView: Position and CurrentItem follow each other; the phone "picks" a position.
    public partial class CarouselView : ItemsView
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnPosition((int)o, (int)n));
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(CarouselView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnCurrentItem(o, n));
        public static readonly BindableProperty LoopProperty = BindableProperty.Create(nameof(Loop), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty IsSwipeEnabledProperty = BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty PeekAreaInsetsProperty = BindableProperty.Create(nameof(PeekAreaInsets), typeof(Thickness), typeof(CarouselView), default(Thickness));
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(LinearItemsLayout), typeof(CarouselView), LinearItemsLayout.CarouselDefault);

        bool _syncing;

        public event EventHandler<PositionChangedEventArgs> PositionChanged;
        public event EventHandler<CurrentItemChangedEventArgs> CurrentItemChanged;

        public int Position { get { return (int)GetValue(PositionProperty); } set { SetValue(PositionProperty, value); } }
        public object CurrentItem { get { return GetValue(CurrentItemProperty); } set { SetValue(CurrentItemProperty, value); } }
        public bool Loop { get { return (bool)GetValue(LoopProperty); } set { SetValue(LoopProperty, value); } }
        public bool IsSwipeEnabled { get { return (bool)GetValue(IsSwipeEnabledProperty); } set { SetValue(IsSwipeEnabledProperty, value); } }
        public Thickness PeekAreaInsets { get { return (Thickness)GetValue(PeekAreaInsetsProperty); } set { SetValue(PeekAreaInsetsProperty, value); } }
        public LinearItemsLayout ItemsLayout { get { return (LinearItemsLayout)GetValue(ItemsLayoutProperty); } set { SetValue(ItemsLayoutProperty, value); } }
        public bool IsBounceEnabled { get; set; } = true;
        public bool IsScrollAnimated { get; set; } = true;
        public bool IsDragging { get; private set; }
        public IndicatorView IndicatorView { get; set; }

        List<object> Items => ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        internal override void OnItemsRealized()
        {
            var items = Items;
            _syncing = true;
            if (items.Count > 0 && (CurrentItem == null || !items.Contains(CurrentItem)))
            {
                var p = Math.Min(Math.Max(0, Position), items.Count - 1);
                SetLocal(PositionProperty, p, false, true);
                SetLocal(CurrentItemProperty, items[p], false, true);
            }
            _syncing = false;
        }

        void OnPosition(int old, int now)
        {
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(old, now));
            if (_syncing)
            {
                return;
            }
            var items = Items;
            if (now >= 0 && now < items.Count)
            {
                _syncing = true;
                CurrentItem = items[now];
                _syncing = false;
            }
        }

        void OnCurrentItem(object old, object now)
        {
            CurrentItemChanged?.Invoke(this, new CurrentItemChangedEventArgs(old, now));
            if (_syncing)
            {
                return;
            }
            var i = Items.IndexOf(now);
            if (i >= 0)
            {
                _syncing = true;
                Position = i;
                _syncing = false;
            }
        }
    }

    public partial class IndicatorView : View
    {
        public Color IndicatorColor { get; set; }
        public Color SelectedIndicatorColor { get; set; }
        public int Position { get; set; }
        public int Count { get; set; }
    }
}
