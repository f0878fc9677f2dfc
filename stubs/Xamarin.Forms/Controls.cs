// Stand-in for Xamarin.Forms: the controls (text, buttons, images, inputs, pickers, web view); user actions are Send... methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    internal static partial class Props
    {
        public static BindableProperty Text<T>(string name = "Text") => BindableProperty.Create(name, typeof(string), typeof(T), null);
        public static BindableProperty Color<T>(string name) => BindableProperty.Create(name, typeof(Color), typeof(T), Xamarin.Forms.Color.Default);
        public static BindableProperty FontSize<T>() => BindableProperty.Create("FontSize", typeof(double), typeof(T), 14d);
        public static BindableProperty FontFamily<T>() => BindableProperty.Create("FontFamily", typeof(string), typeof(T), null);
        public static BindableProperty FontAttributes<T>() => BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(T), Xamarin.Forms.FontAttributes.None);
        public static BindableProperty Command<T>(string name = "Command") => BindableProperty.Create(name, typeof(ICommand), typeof(T), null,
            propertyChanged: (b, o, n) => CommandState.Hook((VisualElement)b, (ICommand)o, (ICommand)n));
        public static BindableProperty Parameter<T>(string name = "CommandParameter") => BindableProperty.Create(name, typeof(object), typeof(T), null,
            propertyChanged: (b, o, n) => CommandState.Refresh((VisualElement)b));
    }

    // A control with a Command is disabled while the command cannot execute (kept as its own layer under the user's IsEnabled).
    internal static partial class CommandState
    {
        static readonly object Key = new object();

        public static void Hook(VisualElement element, ICommand old, ICommand now)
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
            var can = cmd == null || cmd.CanExecute(param);
            element.SetTriggerValue(VisualElement.IsEnabledProperty, Key, false, !can);
        }

        public static bool Execute(VisualElement element)
        {
            var (cmd, param) = element.CommandAndParameter();
            if (cmd != null && cmd.CanExecute(param))
            {
                cmd.Execute(param);
                return true;
            }
            return false;
        }
    }

    public partial class VisualElement
    {
        internal virtual (ICommand, object) CommandAndParameter() => (null, null);

        internal void OnCanExecuteChanged(object sender, EventArgs e)
        {
            if (UiThread.IsInvokeRequired)
            {
                UiThread.BeginInvoke(() => CommandState.Refresh(this));
            }
            else
            {
                CommandState.Refresh(this);
            }
        }
    }

    [ContentProperty(nameof(Text))]
    public partial class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label), null,
            propertyChanged: (b, o, n) => { if (n != null) ((Label)b).FormattedText = null; });
        public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(Label), null,
            propertyChanged: (b, o, n) =>
            {
                ((Element)b).Swap((Element)o, (Element)n);
                if (n != null)
                {
                    ((Label)b).Text = null;
                }
            });
        public static readonly BindableProperty TextColorProperty = Props.Color<Label>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = Props.FontSize<Label>();
        public static readonly BindableProperty FontFamilyProperty = Props.FontFamily<Label>();
        public static readonly BindableProperty FontAttributesProperty = Props.FontAttributes<Label>();
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(Label), TextAlignment.Start);
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(Label), TextAlignment.Start);
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(Label), LineBreakMode.WordWrap);
        public static readonly BindableProperty LineHeightProperty = BindableProperty.Create(nameof(LineHeight), typeof(double), typeof(Label), -1d);
        public static readonly BindableProperty MaxLinesProperty = BindableProperty.Create(nameof(MaxLines), typeof(int), typeof(Label), -1);
        public static readonly BindableProperty CharacterSpacingProperty = BindableProperty.Create(nameof(CharacterSpacing), typeof(double), typeof(Label), 0d);
        public static readonly BindableProperty TextDecorationsProperty = BindableProperty.Create(nameof(TextDecorations), typeof(TextDecorations), typeof(Label), TextDecorations.None);
        public static readonly BindableProperty TextTransformProperty = BindableProperty.Create(nameof(TextTransform), typeof(TextTransform), typeof(Label), TextTransform.Default);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Label), default(Thickness));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public FormattedString FormattedText { get { return (FormattedString)GetValue(FormattedTextProperty); } set { SetValue(FormattedTextProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public TextAlignment HorizontalTextAlignment { get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); } set { SetValue(HorizontalTextAlignmentProperty, value); } }
        public TextAlignment VerticalTextAlignment { get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); } set { SetValue(VerticalTextAlignmentProperty, value); } }
        public TextAlignment XAlign { get { return HorizontalTextAlignment; } set { HorizontalTextAlignment = value; } }
        public TextAlignment YAlign { get { return VerticalTextAlignment; } set { VerticalTextAlignment = value; } }
        public LineBreakMode LineBreakMode { get { return (LineBreakMode)GetValue(LineBreakModeProperty); } set { SetValue(LineBreakModeProperty, value); } }
        public double LineHeight { get { return (double)GetValue(LineHeightProperty); } set { SetValue(LineHeightProperty, value); } }
        public int MaxLines { get { return (int)GetValue(MaxLinesProperty); } set { SetValue(MaxLinesProperty, value); } }
        public double CharacterSpacing { get { return (double)GetValue(CharacterSpacingProperty); } set { SetValue(CharacterSpacingProperty, value); } }
        public TextDecorations TextDecorations { get { return (TextDecorations)GetValue(TextDecorationsProperty); } set { SetValue(TextDecorationsProperty, value); } }
        public TextTransform TextTransform { get { return (TextTransform)GetValue(TextTransformProperty); } set { SetValue(TextTransformProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }

        public override IReadOnlyList<Element> LogicalChildren => FormattedText == null ? Array.Empty<Element>() : new Element[] { FormattedText };
    }

    [ContentProperty(nameof(Spans))]
    public partial class FormattedString : Element
    {
        ElementCollection<Span> _spans;

        public IList<Span> Spans => _spans ?? (_spans = new ElementCollection<Span>(this));

        public override IReadOnlyList<Element> LogicalChildren => (IReadOnlyList<Element>)_spans ?? Array.Empty<Element>();

        public static implicit operator FormattedString(string text)
        {
            return new FormattedString { Spans = { new Span { Text = text } } };
        }

        public static explicit operator string(FormattedString formatted)
        {
            return formatted?.ToString();
        }

        public override string ToString()
        {
            return string.Concat(Spans.Select(s => s.Text));
        }
    }

    [ContentProperty(nameof(Text))]
    public partial class Span : GestureElement
    {
        public static readonly BindableProperty TextProperty = Props.Text<Span>();
        public static readonly BindableProperty TextColorProperty = Props.Color<Span>(nameof(TextColor));
        public static readonly BindableProperty BackgroundColorProperty = Props.Color<Span>(nameof(BackgroundColor));
        public static readonly BindableProperty FontSizeProperty = Props.FontSize<Span>();
        public static readonly BindableProperty FontFamilyProperty = Props.FontFamily<Span>();
        public static readonly BindableProperty FontAttributesProperty = Props.FontAttributes<Span>();
        public static readonly BindableProperty TextDecorationsProperty = BindableProperty.Create(nameof(TextDecorations), typeof(TextDecorations), typeof(Span), TextDecorations.None);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(Span), null,
            propertyChanged: (b, o, n) =>
            {
                (o as Style)?.Unapply(b);
                (n as Style)?.Apply(b);
            });

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public Color ForegroundColor { get { return TextColor; } set { TextColor = value; } }
        public Color BackgroundColor { get { return (Color)GetValue(BackgroundColorProperty); } set { SetValue(BackgroundColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public TextDecorations TextDecorations { get { return (TextDecorations)GetValue(TextDecorationsProperty); } set { SetValue(TextDecorationsProperty, value); } }
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); } }
    }

    public partial class GestureElement : Element
    {
        ElementCollection<IGestureRecognizer> _gestures;

        public IList<IGestureRecognizer> GestureRecognizers => _gestures ?? (_gestures = new ElementCollection<IGestureRecognizer>(this));

        internal override IEnumerable<BindableObject> InheritingChildren()
        {
            return _gestures == null ? base.InheritingChildren() : base.InheritingChildren().Concat(_gestures.OfType<BindableObject>());
        }
    }

    public partial class Button : View
    {
        public static readonly BindableProperty TextProperty = Props.Text<Button>();
        public static readonly BindableProperty TextColorProperty = Props.Color<Button>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = Props.FontSize<Button>();
        public static readonly BindableProperty FontFamilyProperty = Props.FontFamily<Button>();
        public static readonly BindableProperty FontAttributesProperty = Props.FontAttributes<Button>();
        public static readonly BindableProperty BorderColorProperty = Props.Color<Button>(nameof(BorderColor));
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(Button), -1d);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(Button), -1);
        public static readonly BindableProperty CommandProperty = Props.Command<Button>();
        public static readonly BindableProperty CommandParameterProperty = Props.Parameter<Button>();
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(Button), null);
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(FileImageSource), typeof(Button), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Button), default(Thickness));
        public static readonly BindableProperty TextTransformProperty = BindableProperty.Create(nameof(TextTransform), typeof(TextTransform), typeof(Button), TextTransform.Default);

        public event EventHandler Clicked;
        public event EventHandler Pressed;
        public event EventHandler Released;

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public Color BorderColor { get { return (Color)GetValue(BorderColorProperty); } set { SetValue(BorderColorProperty, value); } }
        public double BorderWidth { get { return (double)GetValue(BorderWidthProperty); } set { SetValue(BorderWidthProperty, value); } }
        public int CornerRadius { get { return (int)GetValue(CornerRadiusProperty); } set { SetValue(CornerRadiusProperty, value); } }
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public ImageSource ImageSource { get { return (ImageSource)GetValue(ImageSourceProperty); } set { SetValue(ImageSourceProperty, value); } }
        public FileImageSource Image { get { return (FileImageSource)GetValue(ImageProperty); } set { SetValue(ImageProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public TextTransform TextTransform { get { return (TextTransform)GetValue(TextTransformProperty); } set { SetValue(TextTransformProperty, value); } }

        internal override (ICommand, object) CommandAndParameter() => (Command, CommandParameter);

        // The user pressed and released the button. Does nothing when it is disabled.
        public void SendClicked()
        {
            if (!IsEnabled)
            {
                return;
            }
            Pressed?.Invoke(this, EventArgs.Empty);
            Released?.Invoke(this, EventArgs.Empty);
            CommandState.Execute(this);
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        public void SendPressed()
        {
            Pressed?.Invoke(this, EventArgs.Empty);
        }

        public void SendReleased()
        {
            Released?.Invoke(this, EventArgs.Empty);
        }
    }

    public partial class ImageButton : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageButton), null);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(ImageButton), Aspect.AspectFit);
        public static readonly BindableProperty CommandProperty = Props.Command<ImageButton>();
        public static readonly BindableProperty CommandParameterProperty = Props.Parameter<ImageButton>();
        public static readonly BindableProperty BorderColorProperty = Props.Color<ImageButton>(nameof(BorderColor));
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(ImageButton), -1d);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(ImageButton), 0);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(ImageButton), default(Thickness));

        public event EventHandler Clicked;
        public event EventHandler Pressed;
        public event EventHandler Released;

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Aspect Aspect { get { return (Aspect)GetValue(AspectProperty); } set { SetValue(AspectProperty, value); } }
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public Color BorderColor { get { return (Color)GetValue(BorderColorProperty); } set { SetValue(BorderColorProperty, value); } }
        public double BorderWidth { get { return (double)GetValue(BorderWidthProperty); } set { SetValue(BorderWidthProperty, value); } }
        public int CornerRadius { get { return (int)GetValue(CornerRadiusProperty); } set { SetValue(CornerRadiusProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }

        internal override (ICommand, object) CommandAndParameter() => (Command, CommandParameter);

        public void SendClicked()
        {
            if (!IsEnabled)
            {
                return;
            }
            Pressed?.Invoke(this, EventArgs.Empty);
            Released?.Invoke(this, EventArgs.Empty);
            CommandState.Execute(this);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public partial class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image), null,
            propertyChanged: (b, o, n) => ((Element)b).Swap((Element)o, (Element)n));
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(Image), Aspect.AspectFit);
        public static readonly BindableProperty IsOpaqueProperty = BindableProperty.Create(nameof(IsOpaque), typeof(bool), typeof(Image), false);
        public static readonly BindableProperty IsAnimationPlayingProperty = BindableProperty.Create(nameof(IsAnimationPlaying), typeof(bool), typeof(Image), false);

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Aspect Aspect { get { return (Aspect)GetValue(AspectProperty); } set { SetValue(AspectProperty, value); } }
        public bool IsOpaque { get { return (bool)GetValue(IsOpaqueProperty); } set { SetValue(IsOpaqueProperty, value); } }
        public bool IsAnimationPlaying { get { return (bool)GetValue(IsAnimationPlayingProperty); } set { SetValue(IsAnimationPlayingProperty, value); } }
        public bool IsLoading => false;
    }

    public abstract partial class ImageSource : Element
    {
        public virtual bool IsEmpty => false;

        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        public static ImageSource FromUri(Uri uri)
        {
            if (uri != null && !uri.IsAbsoluteUri)
            {
                throw new ArgumentException("uri is relative");
            }
            return new UriImageSource { Uri = uri };
        }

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

        public static implicit operator ImageSource(Uri uri)
        {
            return uri == null ? null : FromUri(uri);
        }
    }

    public sealed partial class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(string), typeof(FileImageSource), null);

        public string File { get { return (string)GetValue(FileProperty); } set { SetValue(FileProperty, value); } }
        public override bool IsEmpty => string.IsNullOrEmpty(File);

        public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };

        public static implicit operator string(FileImageSource file) => file?.File;

        public override string ToString() => File;
    }

    public sealed partial class UriImageSource : ImageSource
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(Uri), typeof(UriImageSource), null);

        public Uri Uri { get { return (Uri)GetValue(UriProperty); } set { SetValue(UriProperty, value); } }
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

        public override string ToString() => Resource != null ? "resource:" + Resource : "stream";
    }

    public partial class FontImageSource : ImageSource
    {
        public static readonly BindableProperty GlyphProperty = Props.Text<FontImageSource>("Glyph");
        public static readonly BindableProperty ColorProperty = Props.Color<FontImageSource>("Color");
        public static readonly BindableProperty FontFamilyProperty = Props.FontFamily<FontImageSource>();
        public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size), typeof(double), typeof(FontImageSource), 30d);

        public string Glyph { get { return (string)GetValue(GlyphProperty); } set { SetValue(GlyphProperty, value); } }
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public double Size { get { return (double)GetValue(SizeProperty); } set { SetValue(SizeProperty, value); } }
        public override bool IsEmpty => string.IsNullOrEmpty(Glyph);

        public override string ToString() => "glyph:" + Glyph;
    }

    public partial class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(ActivityIndicator), false);
        public static readonly BindableProperty ColorProperty = Props.Color<ActivityIndicator>(nameof(Color));

        public bool IsRunning { get { return (bool)GetValue(IsRunningProperty); } set { SetValue(IsRunningProperty, value); } }
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
    }

    public partial class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = Props.Color<BoxView>(nameof(Color));
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(BoxView), default(CornerRadius));

        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
        public CornerRadius CornerRadius { get { return (CornerRadius)GetValue(CornerRadiusProperty); } set { SetValue(CornerRadiusProperty, value); } }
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
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(InputView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty PlaceholderProperty = Props.Text<InputView>(nameof(Placeholder));
        public static readonly BindableProperty PlaceholderColorProperty = Props.Color<InputView>(nameof(PlaceholderColor));
        public static readonly BindableProperty TextColorProperty = Props.Color<InputView>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = Props.FontSize<InputView>();
        public static readonly BindableProperty FontFamilyProperty = Props.FontFamily<InputView>();
        public static readonly BindableProperty FontAttributesProperty = Props.FontAttributes<InputView>();
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(InputView), Keyboard.Default);
        public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(InputView), false);
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(InputView), int.MaxValue);
        public static readonly BindableProperty IsSpellCheckEnabledProperty = BindableProperty.Create(nameof(IsSpellCheckEnabled), typeof(bool), typeof(InputView), true);
        public static readonly BindableProperty CharacterSpacingProperty = BindableProperty.Create(nameof(CharacterSpacing), typeof(double), typeof(InputView), 0d);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(InputView), TextAlignment.Start);

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public string Placeholder { get { return (string)GetValue(PlaceholderProperty); } set { SetValue(PlaceholderProperty, value); } }
        public Color PlaceholderColor { get { return (Color)GetValue(PlaceholderColorProperty); } set { SetValue(PlaceholderColorProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public Keyboard Keyboard { get { return (Keyboard)GetValue(KeyboardProperty); } set { SetValue(KeyboardProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public int MaxLength { get { return (int)GetValue(MaxLengthProperty); } set { SetValue(MaxLengthProperty, value); } }
        public bool IsSpellCheckEnabled { get { return (bool)GetValue(IsSpellCheckEnabledProperty); } set { SetValue(IsSpellCheckEnabledProperty, value); } }
        public double CharacterSpacing { get { return (double)GetValue(CharacterSpacingProperty); } set { SetValue(CharacterSpacingProperty, value); } }
        public TextAlignment HorizontalTextAlignment { get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); } set { SetValue(HorizontalTextAlignmentProperty, value); } }

        // The user pressed the keyboard's return key.
        public virtual void SendCompleted()
        {
        }
    }

    public partial class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(Entry), false);
        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(Entry), ReturnType.Default);
        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand), typeof(Entry), null);
        public static readonly BindableProperty ReturnCommandParameterProperty = BindableProperty.Create(nameof(ReturnCommandParameter), typeof(object), typeof(Entry), null);
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(Entry), TextAlignment.Center);

        public event EventHandler Completed;

        public bool IsPassword { get { return (bool)GetValue(IsPasswordProperty); } set { SetValue(IsPasswordProperty, value); } }
        public ReturnType ReturnType { get { return (ReturnType)GetValue(ReturnTypeProperty); } set { SetValue(ReturnTypeProperty, value); } }
        public ICommand ReturnCommand { get { return (ICommand)GetValue(ReturnCommandProperty); } set { SetValue(ReturnCommandProperty, value); } }
        public object ReturnCommandParameter { get { return GetValue(ReturnCommandParameterProperty); } set { SetValue(ReturnCommandParameterProperty, value); } }
        public TextAlignment VerticalTextAlignment { get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); } set { SetValue(VerticalTextAlignmentProperty, value); } }

        public override void SendCompleted()
        {
            if (!IsEnabled)
            {
                return;
            }
            Completed?.Invoke(this, EventArgs.Empty);
            if (ReturnCommand != null && ReturnCommand.CanExecute(ReturnCommandParameter))
            {
                ReturnCommand.Execute(ReturnCommandParameter);
            }
        }
    }

    public partial class Editor : InputView
    {
        public event EventHandler Completed;

        public override void SendCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    public partial class SearchBar : InputView
    {
        public static readonly BindableProperty SearchCommandProperty = BindableProperty.Create(nameof(SearchCommand), typeof(ICommand), typeof(SearchBar), null);
        public static readonly BindableProperty SearchCommandParameterProperty = BindableProperty.Create(nameof(SearchCommandParameter), typeof(object), typeof(SearchBar), null);
        public static readonly BindableProperty CancelButtonColorProperty = Props.Color<SearchBar>(nameof(CancelButtonColor));

        public event EventHandler SearchButtonPressed;

        public ICommand SearchCommand { get { return (ICommand)GetValue(SearchCommandProperty); } set { SetValue(SearchCommandProperty, value); } }
        public object SearchCommandParameter { get { return GetValue(SearchCommandParameterProperty); } set { SetValue(SearchCommandParameterProperty, value); } }
        public Color CancelButtonColor { get { return (Color)GetValue(CancelButtonColorProperty); } set { SetValue(CancelButtonColorProperty, value); } }

        public void OnSearchButtonPressed()
        {
            if (SearchCommand != null && !SearchCommand.CanExecute(SearchCommandParameter))
            {
                return;
            }
            SearchCommand?.Execute(SearchCommandParameter);
            SearchButtonPressed?.Invoke(this, EventArgs.Empty);
        }

        public override void SendCompleted()
        {
            OnSearchButtonPressed();
        }
    }

    public partial class Picker : View
    {
        public static readonly BindableProperty TitleProperty = Props.Text<Picker>(nameof(Title));
        public static readonly BindableProperty TitleColorProperty = Props.Color<Picker>(nameof(TitleColor));
        public static readonly BindableProperty TextColorProperty = Props.Color<Picker>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = Props.FontSize<Picker>();
        public static readonly BindableProperty FontFamilyProperty = Props.FontFamily<Picker>();
        public static readonly BindableProperty FontAttributesProperty = Props.FontAttributes<Picker>();
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(Picker), null,
            propertyChanged: (b, o, n) => ((Picker)b).OnItemsSourceChanged((IList)o, (IList)n));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(Picker), -1, BindingMode.TwoWay,
            coerceValue: (b, v) => ((Picker)b).Items.Count == 0 ? -1 : Math.Min(Math.Max(-1, (int)v), ((Picker)b).Items.Count - 1),
            propertyChanged: (b, o, n) => ((Picker)b).OnSelectedIndexChanged());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(Picker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).OnSelectedItemChanged(n));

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

        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public Color TitleColor { get { return (Color)GetValue(TitleColorProperty); } set { SetValue(TitleColorProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public IList ItemsSource { get { return (IList)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }

        // The texts shown to the user (from ItemsSource through ItemDisplayBinding when it is set).
        public IList<string> Items => _items;

        public BindingBase ItemDisplayBinding
        {
            get { return _display; }
            set
            {
                _display = value;
                Refill();
            }
        }

        void OnItemsSourceChanged(IList old, IList now)
        {
            if (old is System.Collections.Specialized.INotifyCollectionChanged o)
            {
                o.CollectionChanged -= OnSourceCollectionChanged;
            }
            if (now is System.Collections.Specialized.INotifyCollectionChanged n)
            {
                n.CollectionChanged += OnSourceCollectionChanged;
            }
            Refill();
        }

        void OnSourceCollectionChanged(object sender, EventArgs e)
        {
            if (UiThread.IsInvokeRequired)
            {
                UiThread.BeginInvoke(Refill);
            }
            else
            {
                Refill();
            }
        }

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
            var index = SelectedItem == null ? -1 : ItemsSource.IndexOf(SelectedItem);
            SetLocal(SelectedIndexProperty, index, false, true);
            if (index < 0)
            {
                ClearValue(SelectedIndexProperty);
            }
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
            if (_syncing)
            {
                return;
            }
            _syncing = true;
            SelectedIndex = ItemsSource != null ? ItemsSource.IndexOf(item) : item == null ? -1 : Items.IndexOf(item.ToString());
            _syncing = false;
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
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(DatePicker), default(DateTime), BindingMode.TwoWay,
            coerceValue: (b, v) => ((DateTime)v).Date,
            propertyChanged: (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)),
            defaultValueCreator: b => DateTime.Today);
        public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(DatePicker), new DateTime(1900, 1, 1));
        public static readonly BindableProperty MaximumDateProperty = BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(DatePicker), new DateTime(2100, 12, 31));
        public static readonly BindableProperty FormatProperty = BindableProperty.Create(nameof(Format), typeof(string), typeof(DatePicker), "d");
        public static readonly BindableProperty TextColorProperty = Props.Color<DatePicker>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = Props.FontSize<DatePicker>();
        public static readonly BindableProperty FontFamilyProperty = Props.FontFamily<DatePicker>();

        public event EventHandler<DateChangedEventArgs> DateSelected;

        public DateTime Date { get { return (DateTime)GetValue(DateProperty); } set { SetValue(DateProperty, value); } }
        public DateTime MinimumDate { get { return (DateTime)GetValue(MinimumDateProperty); } set { SetValue(MinimumDateProperty, value); } }
        public DateTime MaximumDate { get { return (DateTime)GetValue(MaximumDateProperty); } set { SetValue(MaximumDateProperty, value); } }
        public string Format { get { return (string)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
    }

    public partial class TimePicker : View
    {
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(TimePicker), TimeSpan.Zero, BindingMode.TwoWay,
            validateValue: (b, v) => (TimeSpan)v >= TimeSpan.Zero && (TimeSpan)v < TimeSpan.FromDays(1));
        public static readonly BindableProperty FormatProperty = BindableProperty.Create(nameof(Format), typeof(string), typeof(TimePicker), "t");
        public static readonly BindableProperty TextColorProperty = Props.Color<TimePicker>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = Props.FontSize<TimePicker>();
        public static readonly BindableProperty FontFamilyProperty = Props.FontFamily<TimePicker>();

        public TimeSpan Time { get { return (TimeSpan)GetValue(TimeProperty); } set { SetValue(TimeProperty, value); } }
        public string Format { get { return (string)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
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
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(Switch), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
        public static readonly BindableProperty OnColorProperty = Props.Color<Switch>(nameof(OnColor));
        public static readonly BindableProperty ThumbColorProperty = Props.Color<Switch>(nameof(ThumbColor));

        public event EventHandler<ToggledEventArgs> Toggled;

        public bool IsToggled { get { return (bool)GetValue(IsToggledProperty); } set { SetValue(IsToggledProperty, value); } }
        public Color OnColor { get { return (Color)GetValue(OnColorProperty); } set { SetValue(OnColorProperty, value); } }
        public Color ThumbColor { get { return (Color)GetValue(ThumbColorProperty); } set { SetValue(ThumbColorProperty, value); } }
    }

    public partial class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    public partial class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
        public static readonly BindableProperty ColorProperty = Props.Color<CheckBox>(nameof(Color));

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        public bool IsChecked { get { return (bool)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
    }

    public abstract partial class WebViewSource : BindableObject
    {
        internal event EventHandler SourceChanged;

        protected void OnSourceChanged()
        {
            SourceChanged?.Invoke(this, EventArgs.Empty);
        }

        public static implicit operator WebViewSource(Uri url) => url == null ? null : new UrlWebViewSource { Url = url.AbsoluteUri };

        public static implicit operator WebViewSource(string url) => url == null ? null : new UrlWebViewSource { Url = url };
    }

    public partial class UrlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(nameof(Url), typeof(string), typeof(UrlWebViewSource), null,
            propertyChanged: (b, o, n) => ((UrlWebViewSource)b).OnSourceChanged());

        public string Url { get { return (string)GetValue(UrlProperty); } set { SetValue(UrlProperty, value); } }
    }

    public partial class HtmlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty HtmlProperty = BindableProperty.Create(nameof(Html), typeof(string), typeof(HtmlWebViewSource), null,
            propertyChanged: (b, o, n) => ((HtmlWebViewSource)b).OnSourceChanged());
        public static readonly BindableProperty BaseUrlProperty = BindableProperty.Create(nameof(BaseUrl), typeof(string), typeof(HtmlWebViewSource), null,
            propertyChanged: (b, o, n) => ((HtmlWebViewSource)b).OnSourceChanged());

        public string Html { get { return (string)GetValue(HtmlProperty); } set { SetValue(HtmlProperty, value); } }
        public string BaseUrl { get { return (string)GetValue(BaseUrlProperty); } set { SetValue(BaseUrlProperty, value); } }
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

    // No page is loaded: setting Source (or following a link with SendNavigating) raises Navigating, then Navigated unless cancelled.
    public partial class WebView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(WebViewSource), typeof(WebView), null,
            propertyChanged: (b, o, n) => ((WebView)b).OnSourceSet((WebViewSource)o, (WebViewSource)n));

        readonly List<string> _history = new List<string>();
        int _position = -1;

        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatedEventArgs> Navigated;

        public WebViewSource Source { get { return (WebViewSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public bool CanGoBack => _position > 0;
        public bool CanGoForward => _position < _history.Count - 1;

        // The address shown now ("about:blank"-like for HTML without a base URL).
        public string CurrentUrl => _position >= 0 ? _history[_position] : null;

        static string UrlOf(WebViewSource source)
        {
            return source is UrlWebViewSource u ? u.Url : (source as HtmlWebViewSource)?.BaseUrl ?? "about:blank";
        }

        void OnSourceSet(WebViewSource old, WebViewSource now)
        {
            if (old != null)
            {
                old.SourceChanged -= OnSourceContentChanged;
            }
            if (now != null)
            {
                now.SourceChanged += OnSourceContentChanged;
                BindableObject.SetInheritedBindingContext(now, BindingContext);
                Load(now, UrlOf(now), WebNavigationEvent.NewPage);
            }
        }

        void OnSourceContentChanged(object sender, EventArgs e)
        {
            Load(Source, UrlOf(Source), WebNavigationEvent.NewPage);
        }

        void Load(WebViewSource source, string url, WebNavigationEvent kind)
        {
            UiThread.BeginInvoke(() =>
            {
                var args = new WebNavigatingEventArgs(kind, source, url);
                Navigating?.Invoke(this, args);
                if (args.Cancel)
                {
                    Navigated?.Invoke(this, new WebNavigatedEventArgs(kind, source, url, WebNavigationResult.Cancel));
                    return;
                }
                if (kind == WebNavigationEvent.NewPage)
                {
                    _history.RemoveRange(_position + 1, _history.Count - _position - 1);
                    _history.Add(url);
                    _position = _history.Count - 1;
                }
                Navigated?.Invoke(this, new WebNavigatedEventArgs(kind, source, url, WebNavigationResult.Success));
            });
        }

        // The user followed a link to 'url' inside the page.
        public void SendNavigating(string url)
        {
            Load(new UrlWebViewSource { Url = url }, url, WebNavigationEvent.NewPage);
        }

        public void GoBack()
        {
            if (CanGoBack)
            {
                _position--;
                Load(Source, _history[_position], WebNavigationEvent.Back);
            }
        }

        public void GoForward()
        {
            if (CanGoForward)
            {
                _position++;
                Load(Source, _history[_position], WebNavigationEvent.Forward);
            }
        }

        public void Reload()
        {
            Load(Source, CurrentUrl, WebNavigationEvent.Refresh);
        }

        public void Eval(string script)
        {
        }

        public Task<string> EvaluateJavaScriptAsync(string script)
        {
            return Task.FromResult<string>(null);
        }

        internal override IEnumerable<BindableObject> InheritingChildren()
        {
            return Source == null ? base.InheritingChildren() : base.InheritingChildren().Append(Source);
        }
    }
}
