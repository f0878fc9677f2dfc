// Stand-in for Xamarin.Forms: NavigableElement, VisualElement, View, gesture recognizers and the collections that adopt children.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    // A list whose items become children of its owner (Parent set, BindingContext inherited) and that reports changes.
    public partial class ElementCollection<T> : ObservableCollection<T> where T : class
    {
        readonly Element _owner;

        public ElementCollection(Element owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _owner.Adopt(item as Element);
            if (!(item is Element) && item is BindableObject bo)
            {
                BindableObject.SetInheritedBindingContext(bo, _owner.BindingContext);
            }
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            _owner.Release(item as Element);
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            _owner.Release(old as Element);
            _owner.Adopt(item as Element);
        }

        protected override void ClearItems()
        {
            var old = this.ToList();
            base.ClearItems();
            foreach (var o in old)
            {
                _owner.Release(o as Element);
            }
        }
    }

    public partial class NavigableElement : Element
    {
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement), null,
            propertyChanged: (b, o, n) => ((NavigableElement)b).UpdateStyles());
        public static readonly BindableProperty NavigationProperty = BindableProperty.Create(nameof(Navigation), typeof(INavigation),
            typeof(NavigableElement), null);

        readonly List<Style> _applied = new List<Style>();
        IList<string> _styleClass;

        public NavigableElement()
        {
            Navigation = new NavigationProxy(this);
        }

        public INavigation Navigation
        {
            get { return (INavigation)GetValue(NavigationProperty); }
            internal set { SetValue(NavigationProperty, value); }
        }

        public Style Style
        {
            get { return (Style)GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }

        public IList<string> StyleClass
        {
            get { return _styleClass; }
            set
            {
                _styleClass = value;
                UpdateStyles();
            }
        }

        public IList<string> @class
        {
            get { return StyleClass; }
            set { StyleClass = value; }
        }

        internal override void OnResourcesChanged()
        {
            base.OnResourcesChanged();
            UpdateStyles();
        }

        // Implicit style (keyed by type full name, only when no explicit Style), class styles, then the explicit Style.
        void UpdateStyles()
        {
            var wanted = new List<Style>();
            if (Style == null)
            {
                for (var t = GetType(); t != null && t != typeof(BindableObject); t = t.BaseType)
                {
                    if (TryGetResource(t.FullName, out var r) && r is Style s && (t == GetType() || s.ApplyToDerivedTypes))
                    {
                        wanted.Add(s);
                        break;
                    }
                }
            }
            if (_styleClass != null)
            {
                foreach (var c in _styleClass)
                {
                    if (TryGetResource(Style.StyleClassPrefix + c, out var r) && r is IEnumerable<Style> list)
                    {
                        wanted.AddRange(list.Where(s => s.TargetType.IsInstanceOfType(this)));
                    }
                }
            }
            if (Style != null)
            {
                wanted.Add(Style);
            }
            if (wanted.SequenceEqual(_applied))
            {
                return;
            }
            foreach (var s in _applied)
            {
                s.Unapply(this);
            }
            _applied.Clear();
            foreach (var s in wanted)
            {
                s.Apply(this);
                _applied.Add(s);
            }
        }
    }

    public partial class VisualElement : NavigableElement
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d,
            coerceValue: (b, v) => Math.Min(1, Math.Max(0, (double)v)));
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty AnchorXProperty = BindableProperty.Create(nameof(AnchorX), typeof(double), typeof(VisualElement), .5d);
        public static readonly BindableProperty AnchorYProperty = BindableProperty.Create(nameof(AnchorY), typeof(double), typeof(VisualElement), .5d);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty TabIndexProperty = BindableProperty.Create(nameof(TabIndex), typeof(int), typeof(VisualElement), 0);
        public static readonly BindableProperty IsTabStopProperty = BindableProperty.Create(nameof(IsTabStop), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(VisualElement), false,
            propertyChanged: (b, o, n) => ((VisualElement)b).RaiseFocus((bool)n));

        ResourceDictionary _resources;
        ElementCollection<TriggerBase> _triggers;

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler SizeChanged;
        public event EventHandler ChildrenReordered;
        public event EventHandler MeasureInvalidated;

        public Color BackgroundColor { get { return (Color)GetValue(BackgroundColorProperty); } set { SetValue(BackgroundColorProperty, value); } }
        public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public double HeightRequest { get { return (double)GetValue(HeightRequestProperty); } set { SetValue(HeightRequestProperty, value); } }
        public double WidthRequest { get { return (double)GetValue(WidthRequestProperty); } set { SetValue(WidthRequestProperty, value); } }
        public double MinimumHeightRequest { get { return (double)GetValue(MinimumHeightRequestProperty); } set { SetValue(MinimumHeightRequestProperty, value); } }
        public double MinimumWidthRequest { get { return (double)GetValue(MinimumWidthRequestProperty); } set { SetValue(MinimumWidthRequestProperty, value); } }
        public double TranslationX { get { return (double)GetValue(TranslationXProperty); } set { SetValue(TranslationXProperty, value); } }
        public double TranslationY { get { return (double)GetValue(TranslationYProperty); } set { SetValue(TranslationYProperty, value); } }
        public double Scale { get { return (double)GetValue(ScaleProperty); } set { SetValue(ScaleProperty, value); } }
        public double Rotation { get { return (double)GetValue(RotationProperty); } set { SetValue(RotationProperty, value); } }
        public double AnchorX { get { return (double)GetValue(AnchorXProperty); } set { SetValue(AnchorXProperty, value); } }
        public double AnchorY { get { return (double)GetValue(AnchorYProperty); } set { SetValue(AnchorYProperty, value); } }
        public bool InputTransparent { get { return (bool)GetValue(InputTransparentProperty); } set { SetValue(InputTransparentProperty, value); } }
        public int TabIndex { get { return (int)GetValue(TabIndexProperty); } set { SetValue(TabIndexProperty, value); } }
        public bool IsTabStop { get { return (bool)GetValue(IsTabStopProperty); } set { SetValue(IsTabStopProperty, value); } }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);

        // No layout is computed: sizes stay -1 until something allocates one (pages get the phone's screen size).
        public double Width { get; private set; } = -1;
        public double Height { get; private set; } = -1;
        public double X => 0;
        public double Y => 0;

        // True when this element and every parent element are visible.
        public bool IsEffectivelyVisible
        {
            get
            {
                for (Element e = this; e != null; e = e.Parent)
                {
                    if (e is VisualElement v && !v.IsVisible)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public ResourceDictionary Resources
        {
            get
            {
                if (_resources == null)
                {
                    Resources = new ResourceDictionary();
                }
                return _resources;
            }
            set
            {
                if (_resources == value)
                {
                    return;
                }
                _resources = value;
                if (value != null)
                {
                    value.ValuesChanged += (s, e) => OnResourcesChangedInTree();
                }
                OnResourcesChangedInTree();
            }
        }

        internal override ResourceDictionary ResourcesIfCreated => _resources;

        public IList<TriggerBase> Triggers
        {
            get
            {
                if (_triggers == null)
                {
                    _triggers = new ElementCollection<TriggerBase>(this);
                    _triggers.CollectionChanged += (s, e) =>
                    {
                        if (e.OldItems != null)
                        {
                            foreach (TriggerBase t in e.OldItems)
                            {
                                t.Detach(this);
                            }
                        }
                        if (e.NewItems != null)
                        {
                            foreach (TriggerBase t in e.NewItems)
                            {
                                t.Attach(this);
                            }
                        }
                    };
                }
                return _triggers;
            }
        }

        public IList<Behavior> Behaviors { get; } = new List<Behavior>();

        public bool Focus()
        {
            if (!IsEnabled || !IsVisible)
            {
                return false;
            }
            SetLocal(IsFocusedProperty, true, false);
            return true;
        }

        public void Unfocus()
        {
            SetLocal(IsFocusedProperty, false, false);
        }

        void RaiseFocus(bool focused)
        {
            (focused ? Focused : Unfocused)?.Invoke(this, new FocusEventArgs(this, focused));
        }

        protected virtual void OnSizeAllocated(double width, double height)
        {
        }

        protected virtual void OnChildrenReordered()
        {
            ChildrenReordered?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void InvalidateMeasure()
        {
            MeasureInvalidated?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnMeasure(double widthConstraint, double heightConstraint)
        {
        }

        // Gives the element a size (the phone does it for pages), as a layout pass would.
        public void AllocateSize(double width, double height)
        {
            if (width == Width && height == Height)
            {
                return;
            }
            Width = width;
            Height = height;
            OnPropertyChanged(nameof(Width));
            OnPropertyChanged(nameof(Height));
            OnSizeAllocated(width, height);
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }

        public void BatchBegin()
        {
        }

        public void BatchCommit()
        {
        }
    }

    public partial class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused)
        {
            VisualElement = visualElement;
            IsFocused = isFocused;
        }

        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public partial class View : VisualElement, IViewController
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));

        ElementCollection<IGestureRecognizer> _gestures;

        public LayoutOptions HorizontalOptions { get { return (LayoutOptions)GetValue(HorizontalOptionsProperty); } set { SetValue(HorizontalOptionsProperty, value); } }
        public LayoutOptions VerticalOptions { get { return (LayoutOptions)GetValue(VerticalOptionsProperty); } set { SetValue(VerticalOptionsProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }

        public IList<IGestureRecognizer> GestureRecognizers => _gestures ?? (_gestures = new ElementCollection<IGestureRecognizer>(this));

        internal override IEnumerable<BindableObject> InheritingChildren()
        {
            var mine = base.InheritingChildren();
            return _gestures == null ? mine : mine.Concat(_gestures.OfType<BindableObject>());
        }
    }

    public interface IViewController
    {
    }

    public interface IGestureRecognizer : System.ComponentModel.INotifyPropertyChanged
    {
    }

    public partial class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    public sealed partial class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create(nameof(NumberOfTapsRequired), typeof(int), typeof(TapGestureRecognizer), 1);

        public event EventHandler Tapped;

        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public int NumberOfTapsRequired { get { return (int)GetValue(NumberOfTapsRequiredProperty); } set { SetValue(NumberOfTapsRequiredProperty, value); } }

        // The user tapped 'sender' (the view holding this recognizer) as many times as required.
        public void SendTapped(View sender)
        {
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(CommandParameter))
            {
                cmd.Execute(CommandParameter);
            }
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
        }
    }

    public partial class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }
    }

    [Flags]
    public enum SwipeDirection
    {
        Right = 1,
        Left = 2,
        Up = 4,
        Down = 8
    }

    public sealed partial class SwipeGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SwipeGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SwipeGestureRecognizer), null);
        public static readonly BindableProperty DirectionProperty = BindableProperty.Create(nameof(Direction), typeof(SwipeDirection), typeof(SwipeGestureRecognizer), default(SwipeDirection));

        public event EventHandler<SwipedEventArgs> Swiped;

        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public SwipeDirection Direction { get { return (SwipeDirection)GetValue(DirectionProperty); } set { SetValue(DirectionProperty, value); } }
        public uint Threshold { get; set; } = 100;

        public void SendSwiped(View sender, SwipeDirection direction)
        {
            if ((Direction & direction) == 0)
            {
                return;
            }
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
            Swiped?.Invoke(sender, new SwipedEventArgs(CommandParameter, direction));
        }
    }

    public partial class SwipedEventArgs : EventArgs
    {
        public SwipedEventArgs(object parameter, SwipeDirection direction)
        {
            Parameter = parameter;
            Direction = direction;
        }

        public object Parameter { get; }
        public SwipeDirection Direction { get; }
    }

    public partial class Easing
    {
        public static readonly Easing Linear = new Easing();
        public static readonly Easing SinIn = new Easing();
        public static readonly Easing SinOut = new Easing();
        public static readonly Easing SinInOut = new Easing();
        public static readonly Easing CubicIn = new Easing();
        public static readonly Easing CubicOut = new Easing();
        public static readonly Easing CubicInOut = new Easing();
        public static readonly Easing BounceIn = new Easing();
        public static readonly Easing BounceOut = new Easing();
        public static readonly Easing SpringIn = new Easing();
        public static readonly Easing SpringOut = new Easing();
    }

    // Animations end at once with their final values (nothing is drawn).
    public static partial class ViewExtensions
    {
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null)
        {
            view.Opacity = opacity;
            return Task.FromResult(false);
        }

        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        {
            view.TranslationX = x;
            view.TranslationY = y;
            return Task.FromResult(false);
        }

        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null)
        {
            view.Scale = scale;
            return Task.FromResult(false);
        }

        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null)
        {
            view.Rotation = rotation;
            return Task.FromResult(false);
        }

        public static void CancelAnimations(this VisualElement view)
        {
        }
    }
}
