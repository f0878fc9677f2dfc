// Stand-in for Xamarin.Forms: the controls (text, buttons, images, inputs, pickers, web view); user actions are Send... methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    // A control with a Command is disabled while the command cannot execute (kept as its own layer under the user's IsEnabled).
    internal static partial class CommandState
    {
        static readonly object Key = new object();

        public static BindableProperty Command<T>() => BindableObject.Bp<T, ICommand>("Command", changed: (b, o, n) => Hook((VisualElement)b, (ICommand)o, (ICommand)n));

        public static BindableProperty Parameter<T>() => BindableObject.Bp<T, object>("CommandParameter", changed: (b, o, n) => Refresh((VisualElement)b));

        static void Hook(VisualElement element, ICommand old, ICommand now)
        {
            if (old != null)
            {
                old.CanExecuteChanged -= element.OnCanExecuteChanged;
            }
            if (now != null)
            {
                now.CanExecuteChanged += element.OnCanExecuteChanged;
            }
            Refresh(element);
        }

        public static void Refresh(VisualElement element)
        {
            var (cmd, param) = element.CommandAndParameter();
            element.SetTriggerValue(VisualElement.IsEnabledProperty, Key, false, cmd != null && !cmd.CanExecute(param));
        }

        public static void Execute(VisualElement element)
        {
            var (cmd, param) = element.CommandAndParameter();
            if (cmd != null && cmd.CanExecute(param))
            {
                cmd.Execute(param);
            }
        }
    }

    public partial class VisualElement
    {
        internal virtual (ICommand, object) CommandAndParameter() => (null, null);

        internal void OnCanExecuteChanged(object sender, EventArgs e)
        {
            UiThread.Run(() => CommandState.Refresh(this));
        }
    }

    [ContentProperty(nameof(Text))]
    public partial class Label : View
    {
        public static readonly BindableProperty TextProperty = Bp<Label, string>(nameof(Text));
        public static readonly BindableProperty TextColorProperty = Bp<Label, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = Bp<Label, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontFamilyProperty = Bp<Label, string>(nameof(FontFamily));
        public static readonly BindableProperty FontAttributesProperty = Bp<Label, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = Bp<Label, TextAlignment>(nameof(HorizontalTextAlignment));
        public static readonly BindableProperty VerticalTextAlignmentProperty = Bp<Label, TextAlignment>(nameof(VerticalTextAlignment));
        public static readonly BindableProperty LineBreakModeProperty = Bp<Label, LineBreakMode>(nameof(LineBreakMode), LineBreakMode.WordWrap);
        public static readonly BindableProperty LineHeightProperty = Bp<Label, double>(nameof(LineHeight), -1d);
        public static readonly BindableProperty CharacterSpacingProperty = Bp<Label, double>(nameof(CharacterSpacing));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public TextAlignment XAlign { get => HorizontalTextAlignment; set => HorizontalTextAlignment = value; }
        public TextAlignment YAlign { get => VerticalTextAlignment; set => VerticalTextAlignment = value; }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public double LineHeight { get => (double)GetValue(LineHeightProperty); set => SetValue(LineHeightProperty, value); }
        public double CharacterSpacing { get => (double)GetValue(CharacterSpacingProperty); set => SetValue(CharacterSpacingProperty, value); }
    }

    public partial class Button : View
    {
        public static readonly BindableProperty TextProperty = Bp<Button, string>(nameof(Text));
        public static readonly BindableProperty TextColorProperty = Bp<Button, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = Bp<Button, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontFamilyProperty = Bp<Button, string>(nameof(FontFamily));
        public static readonly BindableProperty BorderColorProperty = Bp<Button, Color>(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = Bp<Button, double>(nameof(BorderWidth), -1d);
        public static readonly BindableProperty CornerRadiusProperty = Bp<Button, int>(nameof(CornerRadius), -1);
        public static readonly BindableProperty CommandProperty = CommandState.Command<Button>();
        public static readonly BindableProperty CommandParameterProperty = CommandState.Parameter<Button>();
        public static readonly BindableProperty ImageProperty = Bp<Button, FileImageSource>(nameof(Image));

        public event EventHandler Clicked;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public FileImageSource Image { get => (FileImageSource)GetValue(ImageProperty); set => SetValue(ImageProperty, value); }

        internal override (ICommand, object) CommandAndParameter() => (Command, CommandParameter);

        // The user pressed and released the button (nothing happens while it is disabled).
        public void SendClicked()
        {
            if (IsEnabled)
            {
                CommandState.Execute(this);
                Clicked?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public partial class Image : View
    {
        public static readonly BindableProperty SourceProperty = Bp<Image, ImageSource>(nameof(Source), changed: (b, o, n) => SetInheritedBindingContext((BindableObject)n, b.BindingContext));
        public static readonly BindableProperty AspectProperty = Bp<Image, Aspect>(nameof(Aspect));

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        /// <summary>
        /// IsLoading is always false in this stub, and no property backs it. In Xamarin.Forms it is
        /// a bindable property that the platform sets to true while the source loads.
        /// </summary>
        public bool IsLoading => false;

        internal override IEnumerable<BindableObject> InheritingChildren() => Source == null ? base.InheritingChildren() : base.InheritingChildren().Append(Source);
    }

    public abstract partial class ImageSource : Element
    {
        public virtual bool IsEmpty => false;

        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };

        public static ImageSource FromResource(string resource, Assembly sourceAssembly = null)
        {
            sourceAssembly = sourceAssembly ?? Assembly.GetCallingAssembly();
            return new StreamImageSource { Resource = resource, Stream = t => Task.FromResult(sourceAssembly.GetManifestResourceStream(resource)) };
        }

        public static ImageSource FromResource(string resource, Type resolvingType) => FromResource(resource, resolvingType.Assembly);

        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = t => Task.Run(stream, t) };

        public static implicit operator ImageSource(string source)
        {
            if (source == null)
            {
                return null;
            }
            return Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);
        }

        public static implicit operator ImageSource(Uri uri) => uri == null ? null : FromUri(uri);
    }

    public sealed partial class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = Bp<FileImageSource, string>(nameof(File));

        public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }
        public override bool IsEmpty => string.IsNullOrEmpty(File);

        public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };

        public static implicit operator string(FileImageSource file) => file?.File;

        public override string ToString() => File;
    }

    public sealed partial class UriImageSource : ImageSource
    {
        public static readonly BindableProperty UriProperty = Bp<UriImageSource, Uri>(nameof(Uri));

        public Uri Uri { get => (Uri)GetValue(UriProperty); set => SetValue(UriProperty, value); }
        /// <summary>
        /// CachingEnabled and CacheValidity are plain auto-properties here, so they cannot be the
        /// target of a binding or a style. Xamarin.Forms declares both as bindable properties, with
        /// the same defaults of true and one day.
        /// </summary>
        public bool CachingEnabled { get; set; } = true;
        public TimeSpan CacheValidity { get; set; } = TimeSpan.FromDays(1);
        public override bool IsEmpty => Uri == null;

        public override string ToString() => Uri?.ToString();
    }

    public partial class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
        public override bool IsEmpty => Stream == null;
        internal string Resource { get; set; }

        public override string ToString() => Resource ?? "stream";
    }

    public partial class FontImageSource : ImageSource
    {
        public static readonly BindableProperty GlyphProperty = Bp<FontImageSource, string>(nameof(Glyph));
        public static readonly BindableProperty ColorProperty = Bp<FontImageSource, Color>(nameof(Color), Color.Default);
        public static readonly BindableProperty FontFamilyProperty = Bp<FontImageSource, string>(nameof(FontFamily));

        public string Glyph { get => (string)GetValue(GlyphProperty); set => SetValue(GlyphProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public override bool IsEmpty => string.IsNullOrEmpty(Glyph);

        public override string ToString() => Glyph;
    }

    public partial class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = Bp<ActivityIndicator, bool>(nameof(IsRunning));
        public static readonly BindableProperty ColorProperty = Bp<ActivityIndicator, Color>(nameof(Color), Color.Default);

        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public partial class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = Bp<BoxView, Color>(nameof(Color), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = Bp<BoxView, CornerRadius>(nameof(CornerRadius));

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public partial class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue)
        {
            OldTextValue = oldTextValue;
            NewTextValue = newTextValue;
        }

        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public partial class InputView : View
    {
        public static readonly BindableProperty TextProperty = Bp<InputView, string>(nameof(Text), null, BindingMode.TwoWay,
            (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty PlaceholderProperty = Bp<InputView, string>(nameof(Placeholder));
        public static readonly BindableProperty PlaceholderColorProperty = Bp<InputView, Color>(nameof(PlaceholderColor), Color.Default);
        public static readonly BindableProperty TextColorProperty = Bp<InputView, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = Bp<InputView, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontFamilyProperty = Bp<InputView, string>(nameof(FontFamily));
        public static readonly BindableProperty IsReadOnlyProperty = Bp<InputView, bool>(nameof(IsReadOnly));

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }

        // The user pressed the keyboard's return key.
        public virtual void SendCompleted()
        {
        }
    }

    public partial class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = Bp<Entry, bool>(nameof(IsPassword));

        public event EventHandler Completed;

        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }

        /// <summary>
        /// This stub raises only Completed. In Xamarin.Forms, SendCompleted on an enabled Entry
        /// also executes its ReturnCommand with ReturnCommandParameter when that command can
        /// execute.
        /// </summary>
        public override void SendCompleted()
        {
            if (!IsEnabled)
            {
                return;
            }
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    public partial class Editor : InputView
    {
        public event EventHandler Completed;

        public override void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    // Items holds the texts shown (filled from ItemsSource through ItemDisplayBinding); SelectedIndex and SelectedItem follow each other.
    public partial class Picker : View
    {
        public static readonly BindableProperty TitleProperty = Bp<Picker, string>(nameof(Title));
        public static readonly BindableProperty TextColorProperty = Bp<Picker, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontFamilyProperty = Bp<Picker, string>(nameof(FontFamily));
        public static readonly BindableProperty ItemsSourceProperty = Bp<Picker, IList>(nameof(ItemsSource), changed: (b, o, n) => ((Picker)b).OnItemsSourceChanged((IList)o, (IList)n));
        public static readonly BindableProperty SelectedIndexProperty = Bp<Picker, int>(nameof(SelectedIndex), -1, BindingMode.TwoWay,
            (b, o, n) => ((Picker)b).OnSelectedIndexChanged(), (b, v) => Math.Min(Math.Max(-1, (int)v), ((Picker)b).Items.Count - 1));
        public static readonly BindableProperty SelectedItemProperty = Bp<Picker, object>(nameof(SelectedItem), null, BindingMode.TwoWay, (b, o, n) => ((Picker)b).OnSelectedItemChanged(n));

        readonly ObservableCollection<string> _items = new ObservableCollection<string>();
        BindingBase _display;
        bool _syncing;

        public Picker()
        {
            _items.CollectionChanged += (s, e) =>
            {
                if (!_syncing)
                {
                    SetLocal(SelectedIndexProperty, SelectedIndex, false, true);
                }
            };
        }

        public event EventHandler SelectedIndexChanged;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IList<string> Items => _items;

        public BindingBase ItemDisplayBinding
        {
            get => _display;
            set
            {
                _display = value;
                Refill();
            }
        }

        void OnItemsSourceChanged(IList old, IList now)
        {
            if (old is INotifyCollectionChanged o)
            {
                o.CollectionChanged -= OnSourceCollectionChanged;
            }
            if (now is INotifyCollectionChanged n)
            {
                n.CollectionChanged += OnSourceCollectionChanged;
            }
            Refill();
        }

        void OnSourceCollectionChanged(object sender, EventArgs e) => UiThread.Run(Refill);

        void Refill()
        {
            if (ItemsSource == null)
            {
                return;
            }
            _syncing = true;
            _items.Clear();
            foreach (var item in ItemsSource)
            {
                _items.Add(DisplayOf(item));
            }
            _syncing = false;
            SetLocal(SelectedIndexProperty, SelectedItem == null ? -1 : ItemsSource.IndexOf(SelectedItem), false, true);
        }

        string DisplayOf(object item)
        {
            if (_display == null || item == null)
            {
                return item?.ToString();
            }
            var probe = new Label { BindingContext = item };
            probe.SetBinding(Label.TextProperty, _display);
            return probe.Text;
        }

        void OnSelectedIndexChanged()
        {
            if (!_syncing)
            {
                _syncing = true;
                var i = SelectedIndex;
                SelectedItem = i < 0 ? null : ItemsSource != null ? ItemsSource[i] : Items[i];
                _syncing = false;
            }
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnSelectedItemChanged(object item)
        {
            if (!_syncing)
            {
                _syncing = true;
                SelectedIndex = ItemsSource != null ? ItemsSource.IndexOf(item) : item == null ? -1 : Items.IndexOf(item.ToString());
                _syncing = false;
            }
        }
    }

    public partial class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate)
        {
            OldDate = oldDate;
            NewDate = newDate;
        }

        public DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }

    public partial class DatePicker : View
    {
        /// <summary>
        /// Here coercion only drops the time of day, and the default is today's date. Xamarin.Forms
        /// also clamps the date between the picker's MinimumDate and MaximumDate.
        /// </summary>
        public static readonly BindableProperty DateProperty = Bp<DatePicker, DateTime>(nameof(Date), null, BindingMode.TwoWay,
            (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)), (b, v) => ((DateTime)v).Date, b => DateTime.Today);
        public static readonly BindableProperty FormatProperty = Bp<DatePicker, string>(nameof(Format), "d");
        public static readonly BindableProperty TextColorProperty = Bp<DatePicker, Color>(nameof(TextColor), Color.Default);

        public event EventHandler<DateChangedEventArgs> DateSelected;

        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    }

    public partial class TimePicker : View
    {
        public static readonly BindableProperty TimeProperty = Bp<TimePicker, TimeSpan>(nameof(Time), null, BindingMode.TwoWay,
            validate: (b, v) => (TimeSpan)v >= TimeSpan.Zero && (TimeSpan)v < TimeSpan.FromDays(1));
        public static readonly BindableProperty FormatProperty = Bp<TimePicker, string>(nameof(Format), "t");
        public static readonly BindableProperty TextColorProperty = Bp<TimePicker, Color>(nameof(TextColor), Color.Default);

        public TimeSpan Time { get => (TimeSpan)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    }

    public partial class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    public partial class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = Bp<Switch, bool>(nameof(IsToggled), false, BindingMode.TwoWay,
            (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));

        public event EventHandler<ToggledEventArgs> Toggled;

        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
    }

    public abstract partial class WebViewSource : BindableObject
    {
        internal event EventHandler SourceChanged;

        internal void OnSourceChanged() => SourceChanged?.Invoke(this, EventArgs.Empty);

        public static implicit operator WebViewSource(Uri url) => url == null ? null : new UrlWebViewSource { Url = url.AbsoluteUri };

        public static implicit operator WebViewSource(string url) => url == null ? null : new UrlWebViewSource { Url = url };
    }

    public partial class UrlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty UrlProperty = Bp<UrlWebViewSource, string>(nameof(Url), changed: (b, o, n) => ((WebViewSource)b).OnSourceChanged());

        public string Url { get => (string)GetValue(UrlProperty); set => SetValue(UrlProperty, value); }
    }

    public partial class HtmlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty HtmlProperty = Bp<HtmlWebViewSource, string>(nameof(Html), changed: (b, o, n) => ((WebViewSource)b).OnSourceChanged());
        public static readonly BindableProperty BaseUrlProperty = Bp<HtmlWebViewSource, string>(nameof(BaseUrl), changed: (b, o, n) => ((WebViewSource)b).OnSourceChanged());

        public string Html { get => (string)GetValue(HtmlProperty); set => SetValue(HtmlProperty, value); }
        public string BaseUrl { get => (string)GetValue(BaseUrlProperty); set => SetValue(BaseUrlProperty, value); }
    }

    public enum WebNavigationEvent
    {
        Back = 1,
        Forward = 2,
        NewPage = 3,
        Refresh = 4
    }

    public enum WebNavigationResult
    {
        Success = 1,
        Cancel = 2,
        Timeout = 3,
        Failure = 4
    }

    public partial class WebNavigationEventArgs : EventArgs
    {
        protected WebNavigationEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url)
        {
            NavigationEvent = navigationEvent;
            Source = source;
            Url = url;
        }

        public WebNavigationEvent NavigationEvent { get; }
        public WebViewSource Source { get; }
        public string Url { get; }
    }

    public partial class WebNavigatingEventArgs : WebNavigationEventArgs
    {
        public WebNavigatingEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url) : base(navigationEvent, source, url)
        {
        }

        public bool Cancel { get; set; }
    }

    public partial class WebNavigatedEventArgs : WebNavigationEventArgs
    {
        public WebNavigatedEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url, WebNavigationResult result)
            : base(navigationEvent, source, url)
        {
            Result = result;
        }

        public WebNavigationResult Result { get; }
    }

    // Nothing is loaded: setting Source (or following a link with SendNavigating) raises Navigating, then Navigated unless cancelled.
    public partial class WebView : View
    {
        public static readonly BindableProperty SourceProperty = Bp<WebView, WebViewSource>(nameof(Source), changed: (b, o, n) => ((WebView)b).OnSourceSet((WebViewSource)o, (WebViewSource)n));

        readonly List<string> _history = new List<string>();
        int _position = -1;

        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatedEventArgs> Navigated;

        public WebViewSource Source { get => (WebViewSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public bool CanGoBack => _position > 0;
        public bool CanGoForward => _position < _history.Count - 1;

        // The address shown now ("about:blank" for HTML without a base URL).
        public string CurrentUrl => _position >= 0 ? _history[_position] : null;

        static string UrlOf(WebViewSource source) => source is UrlWebViewSource u ? u.Url : (source as HtmlWebViewSource)?.BaseUrl ?? "about:blank";

        void OnSourceSet(WebViewSource old, WebViewSource now)
        {
            if (old != null)
            {
                old.SourceChanged -= OnSourceContentChanged;
            }
            if (now != null)
            {
                now.SourceChanged += OnSourceContentChanged;
                SetInheritedBindingContext(now, BindingContext);
                Load(now, UrlOf(now), WebNavigationEvent.NewPage);
            }
        }

        void OnSourceContentChanged(object sender, EventArgs e) => Load(Source, UrlOf(Source), WebNavigationEvent.NewPage);

        void Load(WebViewSource source, string url, WebNavigationEvent kind)
        {
            UiThread.BeginInvoke(() =>
            {
                var args = new WebNavigatingEventArgs(kind, source, url);
                Navigating?.Invoke(this, args);
                if (!args.Cancel && kind == WebNavigationEvent.NewPage)
                {
                    _history.RemoveRange(_position + 1, _history.Count - _position - 1);
                    _history.Add(url);
                    _position = _history.Count - 1;
                }
                // In this stub, Navigated reports only Success or Cancel. In Xamarin.Forms the
                // platform web view can also report Failure or Timeout when a page does not load.
                Navigated?.Invoke(this, new WebNavigatedEventArgs(kind, source, url, args.Cancel ? WebNavigationResult.Cancel : WebNavigationResult.Success));
            });
        }

        // The user followed a link to 'url' inside the page.
        public void SendNavigating(string url) => Load(new UrlWebViewSource { Url = url }, url, WebNavigationEvent.NewPage);

        public void GoBack()
        {
            if (CanGoBack)
            {
                Load(Source, _history[--_position], WebNavigationEvent.Back);
            }
        }

        public void GoForward()
        {
            if (CanGoForward)
            {
                Load(Source, _history[++_position], WebNavigationEvent.Forward);
            }
        }

        public void Reload() => Load(Source, CurrentUrl, WebNavigationEvent.Refresh);

        /// <summary>
        /// In this stub this always completes with null, and the script is never run. Xamarin.Forms
        /// runs the script in the platform web view and returns its result as a string.
        /// </summary>
        public Task<string> EvaluateJavaScriptAsync(string script) => Task.FromResult<string>(null);

        internal override IEnumerable<BindableObject> InheritingChildren() => Source == null ? base.InheritingChildren() : base.InheritingChildren().Append(Source);
    }
}
