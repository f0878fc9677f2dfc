// Stand-in for Xamarin.Forms: NavigableElement, VisualElement, View, gesture recognizers and the collections that adopt children.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    // A list whose items become children of its owner (Parent set, BindingContext inherited).
    internal partial class ElementCollection<T> : ObservableCollection<T> where T : class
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
            old.ForEach(o => _owner.Release(o as Element));
        }
    }

    public partial class NavigableElement : Element
    {
        public static readonly BindableProperty StyleProperty = Bp<NavigableElement, Style>(nameof(Style), changed: (b, o, n) => ((NavigableElement)b).UpdateStyles());

        readonly List<Style> _applied = new List<Style>();
        IList<string> _styleClass;

        public NavigableElement()
        {
            Navigation = new NavigationProxy(this);
        }

        public INavigation Navigation { get; }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

        public IList<string> StyleClass
        {
            get => _styleClass;
            set
            {
                _styleClass = value;
                UpdateStyles();
            }
        }

        internal override void OnResourcesChanged()
        {
            UpdateStyles();
        }

        // The implicit style (keyed by type full name, when no Style is set), the class styles, then the Style.
        void UpdateStyles()
        {
            var wanted = new List<Style>();
            for (var t = GetType(); Style == null && t != typeof(Element); t = t.BaseType)
            {
                if (TryGetResource(t.FullName, out var r) && r is Style s && (t == GetType() || s.ApplyToDerivedTypes))
                {
                    wanted.Add(s);
                    break;
                }
            }
            foreach (var c in _styleClass ?? Enumerable.Empty<string>())
            {
                if (TryGetResource(Style.StyleClassPrefix + c, out var r) && r is IEnumerable<Style> list)
                {
                    wanted.AddRange(list.Where(s => s.TargetType.IsInstanceOfType(this)));
                }
            }
            if (Style != null)
            {
                wanted.Add(Style);
            }
            if (!wanted.SequenceEqual(_applied))
            {
                _applied.ForEach(s => s.Unapply(this));
                _applied.Clear();
                wanted.ForEach(s => s.Apply(this));
                _applied.AddRange(wanted);
            }
        }
    }

    public partial class VisualElement : NavigableElement
    {
        public static readonly BindableProperty BackgroundColorProperty = Bp<VisualElement, Color>(nameof(BackgroundColor), Color.Default);
        public static readonly BindableProperty IsVisibleProperty = Bp<VisualElement, bool>(nameof(IsVisible), true);
        public static readonly BindableProperty IsEnabledProperty = Bp<VisualElement, bool>(nameof(IsEnabled), true);
        public static readonly BindableProperty OpacityProperty = Bp<VisualElement, double>(nameof(Opacity), 1d, coerce: (b, v) => Math.Min(1, Math.Max(0, (double)v)));
        public static readonly BindableProperty HeightRequestProperty = Bp<VisualElement, double>(nameof(HeightRequest), -1d);
        public static readonly BindableProperty WidthRequestProperty = Bp<VisualElement, double>(nameof(WidthRequest), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = Bp<VisualElement, double>(nameof(MinimumHeightRequest), -1d);
        public static readonly BindableProperty MinimumWidthRequestProperty = Bp<VisualElement, double>(nameof(MinimumWidthRequest), -1d);
        public static readonly BindableProperty TranslationXProperty = Bp<VisualElement, double>(nameof(TranslationX));
        public static readonly BindableProperty TranslationYProperty = Bp<VisualElement, double>(nameof(TranslationY));
        public static readonly BindableProperty ScaleProperty = Bp<VisualElement, double>(nameof(Scale), 1d);
        public static readonly BindableProperty RotationProperty = Bp<VisualElement, double>(nameof(Rotation));
        public static readonly BindableProperty AnchorXProperty = Bp<VisualElement, double>(nameof(AnchorX), .5d);
        public static readonly BindableProperty AnchorYProperty = Bp<VisualElement, double>(nameof(AnchorY), .5d);
        public static readonly BindableProperty TabIndexProperty = Bp<VisualElement, int>(nameof(TabIndex));
        public static readonly BindableProperty IsFocusedProperty = Bp<VisualElement, bool>(nameof(IsFocused), changed: (b, o, n) =>
        {
            var v = (VisualElement)b;
            ((bool)n ? v.Focused : v.Unfocused)?.Invoke(v, new FocusEventArgs(v, (bool)n));
        });

        ResourceDictionary _resources;
        ElementCollection<TriggerBase> _triggers;

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler SizeChanged;

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public double AnchorX { get => (double)GetValue(AnchorXProperty); set => SetValue(AnchorXProperty, value); }
        public double AnchorY { get => (double)GetValue(AnchorYProperty); set => SetValue(AnchorYProperty, value); }
        public int TabIndex { get => (int)GetValue(TabIndexProperty); set => SetValue(TabIndexProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);

        // No layout is computed: sizes stay -1 until something allocates one (pages get the screen size when they appear).
        public double Width { get; private set; } = -1;
        public double Height { get; private set; } = -1;
        /// <summary>
        /// X and Y are always 0 in this stub, while in Xamarin.Forms they are read-only bindable
        /// properties that layout sets.
        /// </summary>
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
            get => _resources ?? (Resources = new ResourceDictionary());
            set
            {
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
                        e.OldItems?.Cast<TriggerBase>().ToList().ForEach(t => t.Detach(this));
                        e.NewItems?.Cast<TriggerBase>().ToList().ForEach(t => t.Attach(this));
                    };
                }
                return _triggers;
            }
        }

        /// <summary>
        /// Succeeds whenever the element is enabled and visible, and sets IsFocused itself;
        /// Xamarin.Forms returns true at once when already focused and otherwise asks the platform
        /// through FocusChangeRequested, giving false when nothing handles the request.
        /// </summary>
        public bool Focus()
        {
            if (!IsEnabled || !IsVisible)
            {
                return false;
            }
            SetLocal(IsFocusedProperty, true, false);
            return true;
        }

        /// <summary>
        /// Clears IsFocused directly, where Xamarin.Forms only asks the platform to unfocus and
        /// does nothing when the element is not focused.
        /// </summary>
        public void Unfocus() => SetLocal(IsFocusedProperty, false, false);

        protected virtual void OnSizeAllocated(double width, double height)
        {
        }

        // Gives the element a size (as a layout pass would): OnSizeAllocated and SizeChanged.
        public void AllocateSize(double width, double height)
        {
            if (width != Width || height != Height)
            {
                Width = width;
                Height = height;
                OnPropertyChanged(nameof(Width));
                OnPropertyChanged(nameof(Height));
                OnSizeAllocated(width, height);
                SizeChanged?.Invoke(this, EventArgs.Empty);
            }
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

    public partial class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = Bp<View, LayoutOptions>(nameof(HorizontalOptions), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = Bp<View, LayoutOptions>(nameof(VerticalOptions), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = Bp<View, Thickness>(nameof(Margin));

        ElementCollection<IGestureRecognizer> _gestures;

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers => _gestures ?? (_gestures = new ElementCollection<IGestureRecognizer>(this));

        internal override IEnumerable<BindableObject> InheritingChildren() => base.InheritingChildren().Concat(_gestures?.OfType<BindableObject>() ?? Enumerable.Empty<BindableObject>());
    }

    public interface IGestureRecognizer : System.ComponentModel.INotifyPropertyChanged
    {
    }

    public partial class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    public sealed partial class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = Bp<TapGestureRecognizer, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = Bp<TapGestureRecognizer, object>(nameof(CommandParameter));
        public static readonly BindableProperty NumberOfTapsRequiredProperty = Bp<TapGestureRecognizer, int>(nameof(NumberOfTapsRequired), 1);

        public event EventHandler Tapped;

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }

        // The user tapped 'sender' (the view holding this recognizer) as many times as required; nothing while it is disabled.
        public void SendTapped(View sender)
        {
            if (sender != null && !sender.IsEnabled)
            {
                return;
            }
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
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

    public partial class Easing
    {
        /// <summary>
        /// These easings carry no curve, while in Xamarin.Forms each one wraps a function from
        /// elapsed fraction to progress.
        /// </summary>
        public static readonly Easing Linear = new Easing();
        public static readonly Easing SinIn = new Easing();
        public static readonly Easing SinOut = new Easing();
        public static readonly Easing CubicIn = new Easing();
        public static readonly Easing CubicOut = new Easing();
    }

    // Animations end at once with their final values (nothing is drawn).
    public static partial class ViewExtensions
    {
        /// <summary>
        /// length and easing are ignored here; the returned false is what Xamarin.Forms gives when
        /// an animation runs to its end rather than being cancelled.
        /// </summary>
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
    }
}
