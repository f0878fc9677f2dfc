// Stand-in for the Android device's screen: what the user reads on the visible page, one numbered line for each thing to read or touch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Text;
using System.Text.RegularExpressions;
using CarouselView.FormsPlugin.Abstractions;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.Xamarin.Forms;
using FormsVideoLibrary;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;

namespace StandIns
{
    // One line of the screen: what it shows, and what a touch on it reaches (an element, a list row, a map graphic).
    sealed class Line
    {
        public int Depth;
        public string Type, Name, Text, Note;
        public object Target;
        public Element Host;

        public string Show(int n)
        {
            var s = new StringBuilder(new string(' ', 2 * Depth)).Append('[').Append(n).Append("] ").Append(Type);
            if (!string.IsNullOrEmpty(Name))
            {
                s.Append(' ').Append(Name);
            }
            if (Text != null)
            {
                s.Append(" \"").Append(Text).Append('"');
            }
            if (!string.IsNullOrEmpty(Note))
            {
                s.Append(" (").Append(Note).Append(')');
            }
            return s.ToString();
        }
    }

    sealed class Screen
    {
        const int MaxText = 300;
        static readonly ConditionalWeakTable<Element, object> renderers = new ConditionalWeakTable<Element, object>();
        static Dictionary<Type, Type> exported;
        static readonly ConditionalWeakTable<UrlWebViewSource, string> pages = new ConditionalWeakTable<UrlWebViewSource, string>();

        public readonly List<Line> Lines = new List<Line>();
        public string Title;

        // Reads the visible page (on the UI thread): its title and content.
        public static Screen Read(Application app)
        {
            var screen = new Screen();
            Page page = app?.VisiblePage;
            if (page == null)
            {
                screen.Title = "(nothing on the screen)";
                return screen;
            }
            screen.Title = "== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\"") + (page.IsBusy ? " (busy)" : "") + " ==";
            foreach (Element child in page.LogicalChildren)
            {
                screen.Walk(child, 0, null);
            }
            return screen;
        }

        public string Show()
        {
            var s = new StringBuilder(Title).Append('\n');
            for (int i = 0; i < Lines.Count; i++)
            {
                s.Append(Lines[i].Show(i + 1)).Append('\n');
            }
            return s.ToString();
        }

        Line Add(object target, int depth, string text, string note, string type = null, Element host = null)
        {
            var line = new Line { Target = target, Depth = depth, Text = Clip(text), Note = note, Host = host };
            line.Type = type ?? Kind(target.GetType());
            line.Name = (target as Element)?.StyleId;
            Lines.Add(line);
            return line;
        }

        static string Kind(Type t)
        {
            int tick = t.Name.IndexOf('`');
            return tick < 0 ? t.Name : t.Name.Substring(0, tick);
        }

        // Walks an element in tree order. Inside a list row ('row' not null) plain labels become the row's words, and only
        // what can be touched on its own gets a line.
        void Walk(Element e, int depth, List<string> row)
        {
            if (e == null || e is VisualElement ve && !ve.IsVisible)
            {
                return;
            }
            Render(e);
            bool taps = HasTap(e);
            if (row != null && taps && !IsLeaf(e))
            {
                var words = new List<string>();
                var line = Add(e, depth, null, null);
                foreach (Element c in e.LogicalChildren)
                {
                    Walk(c, depth + 1, words);
                }
                line.Text = Clip(string.Join(" | ", words));
                return;
            }
            if (IsLeaf(e))
            {
                string text = Text(e, out string note);
                if (row != null && !taps && (e is Label || e is Image && !(e is ZXingBarcodeImageView)))
                {
                    if (e is Label && !string.IsNullOrEmpty(text))
                    {
                        row.Add(text);
                    }
                    return;
                }
                if (text != null || note != null || taps)
                {
                    Add(e, depth, text, note);
                }
                return;
            }
            switch (e)
            {
                case ListView list:
                    Add(list, depth, null, Count(list.Cells.Count(c => !c.IsGroupHeader), "row"));
                    Walk(list.HeaderElement, depth + 1, null);
                    // Every row gets a line here whether or not it would fit on the screen. A real
                    // ListView shows only the rows that fit and scrolls to the rest.
                    foreach (Cell cell in list.Cells)
                    {
                        Row(cell, cell.IsGroupHeader ? "Group" : "Row", depth + 1, list);
                    }
                    Walk(list.FooterElement, depth + 1, null);
                    return;
                case Xamarin.Forms.CarouselView carousel:
                    Add(carousel, depth, null, carousel.ItemViews.Count == 0 ? "empty" : (carousel.Position + 1) + " of " + carousel.ItemViews.Count);
                    Walk(carousel.ItemViews.ElementAtOrDefault(carousel.Position), depth + 1, null);
                    return;
                case CarouselViewControl control:
                    Add(control, depth, null, control.Count == 0 ? "empty" : (control.Position + 1) + " of " + control.Count);
                    Walk(control.CurrentView, depth + 1, null);
                    return;
                case MapView map:
                    Add(map, depth, map.Map?.Basemap?.Name, null);
                    foreach (GraphicsOverlay overlay in map.GraphicsOverlays)
                    {
                        // Every graphic in every overlay gets a line, even one outside the map's
                        // visible area. A real map draws only what lies within its current extent.
                        foreach (Graphic g in overlay.Graphics.ToList())
                        {
                            Add(g, depth + 1, Describe(g), g.IsSelected ? "selected" : null, "Graphic", map);
                        }
                    }
                    if (map.CurrentCallout != null)
                    {
                        Add(map, depth + 1, map.CurrentCallout.Text + (string.IsNullOrEmpty(map.CurrentCallout.DetailText) ? "" : " | " + map.CurrentCallout.DetailText), null, "Callout").Name = null;
                    }
                    return;
            }
            int before = Lines.Count;
            foreach (Element c in e.LogicalChildren)
            {
                Walk(c, depth, row);
            }
            if (row == null && taps && Lines.Count == before)
            {
                Add(e, depth, null, null);
            }
        }

        // A list row: its words on one line, then what in it can be touched on its own.
        void Row(Element cell, string type, int depth, Element list)
        {
            var words = new List<string>();
            var line = Add(cell, depth, null, null, type, list);
            line.Name = null;
            if (cell is ViewCell vc)
            {
                Inner(vc.View, depth, words);
            }
            line.Text = Clip(string.Join(" | ", words.Where(w => !string.IsNullOrEmpty(w))));
        }

        void Inner(View root, int depth, List<string> words)
        {
            if (root == null || !root.IsVisible)
            {
                return;
            }
            Render(root);
            // A tap on the row reaches the root's own gesture, so the root itself gets no line of its own.
            if (IsLeaf(root))
            {
                Walk(root, depth + 1, words);
                return;
            }
            foreach (Element c in root.LogicalChildren)
            {
                Walk(c, depth + 1, words);
            }
        }

        static string Count(int n, string what) => n == 0 ? "empty" : n + " " + what + (n == 1 ? "" : "s");

        public static bool HasTap(Element e) => (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Any() == true;

        static bool IsLeaf(Element e) => e is Label || e is Button || e is Image || e is InputView || e is Picker
            || e is DatePicker || e is TimePicker || e is Switch || e is WebView || e is ActivityIndicator || e is BoxView
            || e is VideoPlayer;

        // What the user reads on an element (null: nothing), and a note on its state.
        string Text(Element e, out string note)
        {
            note = (e as VisualElement)?.IsEnabled == false ? "disabled" : null;
            switch (e)
            {
                case Label label:
                    return NotEmpty(label.Text);
                case Button button:
                    string shown = AllCaps(button) ? button.Text?.ToUpper(CultureInfo.CurrentCulture) : button.Text;
                    if (string.IsNullOrEmpty(shown))
                    {
                        note = Join(note, Source(button.Image));
                    }
                    return shown;
                case ZXingBarcodeImageView code:
                    return code.EncodedText ?? code.BarcodeValue;
                case Image image:
                    return Source(image.Source);
                case InputView empty when string.IsNullOrEmpty(empty.Text):
                    note = Join(empty.Placeholder ?? "empty", note);
                    return null;
                case Entry entry when entry.IsPassword:
                    return new string('•', entry.Text.Length);
                case InputView input:
                    return input.Text;
                case Picker picker:
                    note = Join((picker.Title == null ? "" : picker.Title + "; ") + "of: " + Clip(string.Join(", ", picker.Items), 120), note);
                    return picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                case DatePicker date:
                    return date.Date.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format, CultureInfo.CurrentCulture);
                case TimePicker time:
                    return DateTime.Today.Add(time.Time).ToString(string.IsNullOrEmpty(time.Format) ? "t" : time.Format, CultureInfo.CurrentCulture);
                case Switch sw:
                    return sw.IsToggled ? "on" : "off";
                case WebView web when web.Source is UrlWebViewSource page:
                    note = Join(note, Page(page));
                    return page.Url;
                case WebView web:
                    return web.Source is HtmlWebViewSource html ? Regex.Replace(Regex.Replace(html.Html ?? "", "<(script|style)[^>]*>.*?</\\1>|<[^>]*>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "\\s+", " ").Trim()
                        : (web.Source as UrlWebViewSource)?.Url;
                case ActivityIndicator spinner:
                    note = spinner.IsRunning ? "spinning" : null;
                    return null;
                case VideoPlayer video:
                    note = video.Status + " " + (int)video.Position.TotalSeconds + "/" + (int)video.Duration.TotalSeconds + " s";
                    return video.Source?.ToString();
            }
            note = null;
            return null;
        }

        // A web view on one of the server's pages shows that page (loaded once, as a WebView does): the words the user reads.
        // The agency's store and rewards sites are pointed at the server, as a hosts entry would: same path and query.
        static string Page(UrlWebViewSource source)
        {
            string root = Environment.GetEnvironmentVariable("DALLATO_API_URL");
            string url = string.IsNullOrEmpty(root) ? null : Regex.Replace(source.Url ?? "", "^https?://(transitstore|rewards)\\.example/", root.TrimEnd('/') + "/", RegexOptions.IgnoreCase);
            // Any URL that does not lead to the server gives no page words here, while a real
            // WebView would load it.
            if (url == null || !url.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return pages.GetValue(source, _ =>
            {
                try
                {
                    using (var http = new System.Net.Http.HttpClient())
                    {
                        string html = http.GetStringAsync(url).GetAwaiter().GetResult();
                        return "page: " + Clip(System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<(script|style|title)[^>]*>.*?</\\1>|<[^>]*>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "\\s+", " ").Trim()), 600);
                    }
                }
                catch (Exception e)
                {
                    return "page not loaded: " + e.Message;
                }
            });
        }

        static string NotEmpty(string s) => string.IsNullOrEmpty(s) ? null : s;

        static string Join(string a, string b) => a == null ? b : b == null ? a : a + ", " + b;

        public static string Source(ImageSource source)
        {
            switch (source)
            {
                case null:
                    return null;
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
            }
            return source.ToString();
        }

        static string Describe(Graphic g)
        {
            MapPoint at = g.Geometry as MapPoint;
            string where = at != null ? "at " + at : g.Geometry is Polyline line ? line.Points.Count + " points" : "";
            switch (g.Symbol)
            {
                case TextSymbol text:
                    return text.Text + " " + where;
                case PictureMarkerSymbol _:
                    return "picture " + where;
                case SimpleMarkerSymbol marker:
                    return marker.Style.ToString().ToLowerInvariant() + " " + where;
                case LineSymbol _:
                    return "line of " + where;
            }
            return where;
        }

        static string Clip(string s, int max = MaxText)
        {
            if (s == null)
            {
                return null;
            }
            s = s.Replace("\r\n", "\n").Replace("\n", "\\n").Trim();
            return s.Length <= max ? s : s.Substring(0, max) + "…";
        }

        // A Button shows its text in capitals (Android's default) unless its renderer said SetAllCaps(false).
        static bool AllCaps(Button button)
        {
            return !(renderers.TryGetValue(button, out object r) && r is ButtonRenderer br && br.Control != null && !br.Control.AllCaps);
        }

        // The phone makes each view's exported renderer ([assembly: ExportRenderer]) once, when the view is first shown.
        static void Render(Element e)
        {
            if (!(e is VisualElement v) || renderers.TryGetValue(e, out _))
            {
                return;
            }
            Type type = null;
            for (Type t = e.GetType(); t != null && type == null; t = t.BaseType)
            {
                Exported().TryGetValue(t, out type);
            }
            object renderer = null;
            // Only a ButtonRenderer is handed its element here. Xamarin.Forms gives every renderer
            // it creates its element, so other exported renderers made here stay unattached and
            // none of their element handling runs.
            if (type != null)
            {
                renderer = type.GetConstructor(new[] { typeof(Android.Content.Context) }) != null
                    ? Activator.CreateInstance(type, Forms.Context) : Activator.CreateInstance(type);
                (renderer as ButtonRenderer)?.SetElement(v);
            }
            renderers.Add(e, renderer);
        }

        static Dictionary<Type, Type> Exported()
        {
            if (exported == null)
            {
                AssemblyLoadContext mine = AssemblyLoadContext.GetLoadContext(typeof(Screen).Assembly);
                exported = new Dictionary<Type, Type>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && AssemblyLoadContext.GetLoadContext(a) == mine))
                {
                    foreach (ExportRendererAttribute r in a.GetCustomAttributes<ExportRendererAttribute>())
                    {
                        exported[r.HandlerType] = r.TargetType;
                    }
                }
            }
            return exported;
        }
    }
}
