// Stand-in for the Android device: starts the head's MainLauncher activity on one UI thread, prints the screen and takes the user's commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Threading;
using Android.App;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.Xamarin.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace StandIns
{
    // The phone as tests drive it: Phone.Start() starts the app in this process (the settings are read from the environment),
    // Do(command) returns the screen after the command. Each start loads the app and its stand-ins afresh, in a load context
    // of its own, so that nothing static is left over from an earlier start in the same process.
    public sealed class Phone : IDisposable
    {
        readonly Func<string, string> run;
        bool asleep;

        Phone(Func<string, string> run)
        {
            this.run = run;
        }

        public string Screen { get; private set; }

        public static Phone Start()
        {
            string path = typeof(Phone).Assembly.Location;
            Type device = new Own(Path.GetDirectoryName(path)).LoadFromAssemblyPath(path).GetType(typeof(Device).FullName);
            var phone = new Phone((Func<string, string>)device.GetMethod(nameof(Device.Boot)).Invoke(null, null));
            phone.Screen = phone.run("show");
            return phone;
        }

        public string Do(string command)
        {
            asleep |= command.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase);
            return Screen = run(command);
        }

        public void Dispose()
        {
            if (!asleep)
            {
                Do("quit");
            }
        }

        // The device from a terminal: the screen after start-up and after each command read from standard input.
        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            var device = new Device();
            device.Start();
            Console.WriteLine("Phone: server " + (Environment.GetEnvironmentVariable("DALLATO_API_URL") ?? "(default)") + ", location "
                + (Environment.GetEnvironmentVariable("DALLATO_LOCATION") ?? "(none)") + (Environment.GetEnvironmentVariable("DALLATO_OFFLINE") == "1" ? ", offline" : "")
                + ". Type help for the commands.");
            Console.Write(device.Run("show"));
            string line;
            while (!device.Quit && (line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }
                Console.Write(device.Run(line));
            }
            if (!device.Quit)
            {
                Console.Write(device.Run("quit"));
            }
            return 0;
        }

        // The app's own copy of the app, the stand-ins and their packages; the .NET libraries are shared.
        sealed class Own : AssemblyLoadContext
        {
            readonly string dir;
            readonly string framework = Path.GetDirectoryName(typeof(object).Assembly.Location);

            public Own(string dir) : base("phone")
            {
                this.dir = dir;
            }

            protected override Assembly Load(AssemblyName name)
            {
                string file = name.Name + ".dll";
                string path = Path.Combine(dir, string.IsNullOrEmpty(name.CultureName) ? "" : name.CultureName, file);
                return File.Exists(path) && !File.Exists(Path.Combine(framework, file)) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }

    sealed class Device
    {
        const string Head = "DallaTo.Android";
        const string Help = "Commands: tap N|name|text, type N|name text, enter N|name, pick N|name value, pull N|name, answer text, back, wait S, show, quit.";

        Application app;
        Screen shown;
        int errors, uris, launched, asked;
        string started;

        public bool Quit { get; private set; }

        public static Func<string, string> Boot()
        {
            var device = new Device();
            device.Start();
            return device.Run;
        }

        // As Android starts the app: the head's MainLauncher activity is made and created on the UI thread, then the app starts.
        public void Start()
        {
            CultureInfo culture = Culture();
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
            errors = UiThread.Errors.Count;
            uris = OpenedUris.All.Count;
            launched = Launched().Count;
            asked = Asked().Count;
            Requests.Watch(Environment.GetEnvironmentVariable("DALLATO_API_URL"));
            started = Act(() =>
            {
                CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
                Assembly head = AssemblyLoadContext.GetLoadContext(typeof(Device).Assembly).LoadFromAssemblyName(new AssemblyName(Head));
                Type main = head.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                ((Activity)Activator.CreateInstance(main)).PerformCreate(null);
                app = FormsAppCompatActivity.LoadedApplication;
                app.SendStart();
            });
        }

        // Android takes the language from the device; here from LANG (e.g. fr_FR.UTF-8), else English (United States).
        static CultureInfo Culture()
        {
            string name = (Environment.GetEnvironmentVariable("LANG") ?? "").Split('.', '@')[0].Replace('_', '-');
            try
            {
                if (name.Length >= 2 && name != "C" && name != "POSIX")
                {
                    return CultureInfo.GetCultureInfo(name);
                }
            }
            catch (CultureNotFoundException)
            {
            }
            return CultureInfo.GetCultureInfo("en-US");
        }

        public string Run(string command)
        {
            string[] words = (command ?? "").Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0].ToLowerInvariant() : "show";
            string rest = words.Length > 1 ? words[1].Trim() : "";
            string said;
            switch (verb)
            {
                case "show":
                    said = null;
                    break;
                case "tap":
                    said = Dialog() ?? On(rest, true, Tap);
                    break;
                case "type":
                case "pick":
                    string[] target = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    string value = target.Length > 1 ? target[1] : "";
                    said = Dialog() ?? (target.Length == 0 ? "Say which: " + verb + " N|name value." : On(target[0], false, l => verb == "type" ? Type(l, value) : Pick(l, value)));
                    break;
                case "enter":
                    said = Dialog() ?? On(rest, false, l => l.Target is InputView input ? Act(input.SendCompleted) : "That is not a text field.");
                    break;
                case "pull":
                    said = Dialog() ?? On(rest, false, l => l.Target is ListView list ? Act(list.SendRefreshing) : "That is not a list.");
                    break;
                case "answer":
                    PageDialog dialog = PageDialog.Current;
                    said = dialog == null ? "No alert is open."
                        : UiThread.Invoke(() => dialog.Answer(rest)) ? null : "The alert has no button \"" + rest + "\": " + string.Join(", ", dialog.Buttons) + ".";
                    break;
                case "back":
                    bool handled = true;
                    said = PageDialog.Current is PageDialog open ? Act(open.Dismiss) : Act(() => handled = app?.SendBackButtonPressed() == true);
                    said = said ?? (handled ? null : "Nothing to go back to (Android would close the app; it stays here).");
                    break;
                case "wait":
                    said = double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds) && seconds >= 0 ? null : "Say how long: wait S (seconds).";
                    if (said == null)
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    }
                    break;
                case "quit":
                    said = app == null ? null : Act(app.SendSleep);
                    Quit = true;
                    return (said == null ? "" : said + "\n") + "The app went to sleep (OnSleep, properties saved). Bye.\n";
                case "help":
                    return Help + "\n";
                default:
                    said = "Unknown command \"" + verb + "\". " + Help;
                    break;
            }
            return Print(said);
        }

        // Prints the screen once nothing is left to run on the UI thread: a message, the page, open alerts, what was opened outside, crashes.
        string Print(string said)
        {
            // Waiting for the user (an open alert) or for a delay is not work left to run; an answer from the server is.
            for (DateTime end = DateTime.UtcNow.AddSeconds(30); DateTime.UtcNow < end;)
            {
                UiThread.AsyncGrace = UiThread.SettlePeriod;
                if (UiThread.WaitIdle(null, TimeSpan.FromMilliseconds(200)) && Requests.Quiet(UiThread.SettlePeriod))
                {
                    break;
                }
            }
            var text = new StringBuilder();
            foreach (string message in new[] { started, said }.Where(m => m != null))
            {
                text.Append(message).Append('\n');
            }
            started = null;
            shown = UiThread.Invoke(() => StandIns.Screen.Read(app));
            text.Append(shown.Show());
            foreach (PageDialog d in PageDialog.Open)
            {
                text.Append(d.Kind).Append(string.IsNullOrEmpty(d.Title) ? "" : " \"" + d.Title + "\"").Append(string.IsNullOrEmpty(d.Message) ? "" : " \"" + d.Message + "\"").Append('\n')
                    .Append("  answer: ").Append(string.Join(" | ", d.Buttons)).Append('\n');
            }
            IReadOnlyList<Uri> all = OpenedUris.All;
            List<string> outside = Launched();
            foreach (string opened in all.Skip(uris).Select(u => u.ToString()).Concat(outside.Skip(launched)))
            {
                text.Append("Opened outside the app: ").Append(opened).Append('\n');
            }
            uris = all.Count;
            launched = outside.Count;
            List<string> permissions = Asked();
            foreach (string permission in permissions.Skip(asked))
            {
                // Every request is printed as granted, whereas on Android the user may deny it.
                text.Append("Permission asked: ").Append(permission).Append(" (granted)").Append('\n');
            }
            asked = permissions.Count;
            IReadOnlyList<Exception> crashes = UiThread.Errors;
            foreach (Exception e in crashes.Skip(errors))
            {
                text.Append(Crash(e)).Append('\n');
            }
            errors = crashes.Count;
            return text.ToString();
        }

        static List<string> Launched()
        {
            lock (Xamarin.Essentials.Launcher.Opened)
            {
                return Xamarin.Essentials.Launcher.Opened.ToList();
            }
        }

        static List<string> Asked()
        {
            lock (Xamarin.Essentials.Permissions.Asked)
            {
                return Xamarin.Essentials.Permissions.Asked.ToList();
            }
        }

        // Runs a touch on the UI thread; an exception is what would crash the app.
        static string Act(Action action)
        {
            try
            {
                UiThread.Invoke(action);
                return null;
            }
            catch (Exception e)
            {
                return Crash(e);
            }
        }

        static string Crash(Exception e)
        {
            e = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            string at = e.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("at DallaTo", StringComparison.Ordinal));
            return "Crash: " + e.GetType().Name + ": " + e.Message + (at == null ? "" : " (" + at + ")");
        }

        // An open alert takes every touch until it is answered.
        static string Dialog()
        {
            return PageDialog.Current == null ? null : "An alert is open: answer it (answer TEXT) or go back.";
        }

        // Finds what the user means on the last screen shown: its number, its name, else its text; then does it.
        string On(string what, bool touch, Func<Line, string> act)
        {
            List<Line> lines = shown?.Lines ?? new List<Line>();
            Line line = null;
            if (int.TryParse(what, out int n))
            {
                line = n >= 1 && n <= lines.Count ? lines[n - 1] : null;
            }
            else if (what.Length > 0)
            {
                var ways = new Func<Line, bool>[]
                {
                    l => l.Name == what,
                    l => string.Equals(l.Name, what, StringComparison.OrdinalIgnoreCase),
                    l => string.Equals(l.Text, what, StringComparison.OrdinalIgnoreCase),
                    l => l.Text != null && l.Text.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0
                };
                foreach (Func<Line, bool> way in ways)
                {
                    line = lines.Where(way).OrderBy(l => touch && !Touchable(l) ? 1 : 0).FirstOrDefault();
                    if (line != null)
                    {
                        break;
                    }
                    if (way == ways[1])
                    {
                        // A named element without a line of its own (a layout whose texts are shown): found in the visible tree.
                        Element named = UiThread.Invoke(() => app?.VisiblePage?.Descendants().FirstOrDefault(x => x.StyleId == what && Up(x).All(u => !(u is VisualElement v) || v.IsVisible)));
                        line = named == null ? null : new Line { Target = named, Name = what };
                        if (line != null)
                        {
                            break;
                        }
                    }
                }
            }
            return line == null ? "Nothing on the screen is \"" + what + "\"." : act(line);
        }

        static bool Touchable(Line l) => l.Target is Button || l.Host != null
            || l.Target is Element e && Up(e).Any(x => StandIns.Screen.HasTap(x) || x is Cell);

        static IEnumerable<Element> Up(Element e)
        {
            for (; e != null; e = e.Parent)
            {
                yield return e;
            }
        }

        string Tap(Line line)
        {
            switch (line.Target)
            {
                case Graphic graphic:
                    // On a device the map hit-tests the touch within a tolerance, but here the
                    // touch always lands exactly on the graphic's point or the center of its
                    // extent.
                    return Act(() => ((MapView)line.Host).SendGeoViewTapped(graphic));
                case Button button:
                    return Act(button.SendClicked);
                case Switch sw:
                    return Act(() => sw.IsToggled = !sw.IsToggled);
                case Element e:
                    // The touch reaches the nearest gesture recognizer up the tree, else the list row it is in.
                    e = e is ViewCell viewCell && StandIns.Screen.HasTap(viewCell.View) ? viewCell.View : e;
                    foreach (Element x in Up(e))
                    {
                        if (x is View view && StandIns.Screen.HasTap(view))
                        {
                            return Act(() =>
                            {
                                // Every tap recognizer on the view fires on a single touch, even
                                // one whose NumberOfTapsRequired is above one, which on a device
                                // would wait for further taps.
                                foreach (TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                                {
                                    tap.SendTapped(view);
                                }
                            });
                        }
                        if (x is Cell cell && cell.Parent is ListView list)
                        {
                            return Act(() => list.SendItemTapped(cell));
                        }
                    }
                    break;
            }
            return "Nothing happens.";
        }

        static string Type(Line line, string text)
        {
            // The whole text is set in one change, so TextChanged is raised once, whereas typing
            // on a device raises it for each keystroke.
            return line.Target is InputView input ? Act(() => input.Text = text) : "That is not a text field.";
        }

        static string Pick(Line line, string value)
        {
            bool? on = value.ToLowerInvariant() switch { "on" or "true" or "yes" => true, "off" or "false" or "no" => false, _ => null };
            bool number = int.TryParse(value, out int n);
            switch (line.Target)
            {
                case Picker picker:
                    int i = picker.Items.IndexOf(picker.Items.FirstOrDefault(x => string.Equals(x, value, StringComparison.OrdinalIgnoreCase)));
                    i = i < 0 && number ? n - 1 : i;
                    // The choice is written straight into SelectedIndex; no picker dialog opens as
                    // it would when the picker is tapped on Android.
                    return i < 0 || i >= picker.Items.Count ? "No such choice: " + string.Join(", ", picker.Items) + "." : Act(() => picker.SelectedIndex = i);
                case DatePicker date:
                    return DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime d) ? Act(() => date.Date = d.Date) : "Say a date, e.g. 2024-05-31.";
                case TimePicker time:
                    return DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out DateTime t) ? Act(() => time.Time = t.TimeOfDay) : "Say a time, e.g. 14:30.";
                case Switch sw when on != null:
                    return Act(() => sw.IsToggled = on.Value);
                case Switch _:
                    return "Say on or off.";
                case CarouselView.FormsPlugin.Abstractions.CarouselViewControl carousel:
                    return number && n >= 1 && n <= carousel.Count ? Act(() => carousel.Position = n - 1) : "Say a position from 1 to " + carousel.Count + ".";
                case Xamarin.Forms.CarouselView carousel:
                    return number && n >= 1 && n <= carousel.ItemViews.Count ? Act(() => carousel.Position = n - 1) : "Say a position from 1 to " + carousel.ItemViews.Count + ".";
            }
            return "That cannot be picked.";
        }
    }

    // The app's requests to its server that have no answer yet, seen through System.Net.Http's diagnostics.
    sealed class Requests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static readonly ConcurrentDictionary<object, bool> open = new ConcurrentDictionary<object, bool>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static long changed;
        static string server;
        static IDisposable watching;

        public static void Watch(string root)
        {
            server = Uri.TryCreate(root ?? "", UriKind.Absolute, out Uri uri) ? uri.Authority : null;
            watching = watching ?? DiagnosticListener.AllListeners.Subscribe(new Requests());
        }

        public static bool Quiet(TimeSpan settle) => open.IsEmpty && clock.ElapsedMilliseconds - Interlocked.Read(ref changed) >= settle.TotalMilliseconds;

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this);
            }
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            object id = e.Value?.GetType().GetProperty("LoggingRequestId")?.GetValue(e.Value);
            if (id == null)
            {
                return;
            }
            if (e.Key == "System.Net.Http.Request" && (e.Value.GetType().GetProperty("Request")?.GetValue(e.Value) as HttpRequestMessage)?.RequestUri?.Authority == server)
            {
                open[id] = true;
            }
            else if (!(e.Key == "System.Net.Http.Response" && open.TryRemove(id, out _)))
            {
                return;
            }
            Interlocked.Exchange(ref changed, clock.ElapsedMilliseconds);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
