// Stand-in for Xamarin.Forms: Xamarin.Forms.Internals (name scopes, the one UI thread, dialogs waiting for the user, opened URIs).
//
// PHONE-FACING API (what a device driver uses; everything else is ordinary Xamarin.Forms surface):
//  UI thread      UiThread.Start(); UiThread.Invoke(Action) / Invoke<T>(Func<T>) run on it and wait; UiThread.BeginInvoke(Action);
//                 UiThread.WaitIdle(settle, timeout) -> true once nothing is queued/running and it stayed quiet for the settle period
//                 (UiThread.SettlePeriod: 400 ms or env DALLATO_SETTLE_MS). Also busy: HTTP requests in flight, Task.Run code
//                 running (up to 10 s), async-void work pending (up to UiThread.AsyncGrace, 1 s of quiet), a timer due soon.
//                 UiThread.Errors / UnhandledException: exceptions thrown on it (the app would crash).
//  Application    Application.Current; SendStart() (shows MainPage: Appearing), SendSleep() (saves Properties), SendResume();
//                 VisiblePage (top modal page, else MainPage down through NavigationPage.CurrentPage); ModalStack.
//  Tree           Element.LogicalChildren (content, layout children, realized list rows/cells, header/footer),
//                 Element.Parent, VisualElement.IsVisible, VisualElement.IsEffectivelyVisible (it and all parents visible),
//                 View.GestureRecognizers, Label.Text, Image.Source (FileImageSource.File, UriImageSource.Uri),
//                 WebView.Source (UrlWebViewSource.Url, HtmlWebViewSource.Html), Entry.Text/Placeholder.
//  Lists          ListView.Cells (realized cells, group headers first in their group; Cell.IsGroupHeader), Header/FooterElement;
//                 ItemsView.ItemViews (CarouselView realized views); BindableLayout fills Layout.Children.
//  Actions        Button.SendClicked(), TapGestureRecognizer.SendTapped(View), ListView.SendItemTapped(item),
//                 Cell.OnTapped() via ListView, Entry/Editor: set Text then SendCompleted(); Picker.SelectedIndex, DatePicker.Date,
//                 TimePicker.Time, Switch.IsToggled, CarouselView.Position (set them);
//                 RefreshView/ListView: SendRefreshing(); WebView.SendNavigating(url); Page.SendBackButtonPressed() and
//                 Application.SendBackButtonPressed() (top page: its OnBackButtonPressed, else NavigationPage/modal pops; false
//                 when nothing handled it).
//  Dialogs        PageDialog.Open (oldest first) / PageDialog.Current: Kind, Title, Message, Buttons; Answer(button), Dismiss().
//  Opened URIs    OpenedUris.All and OpenedUris.Opened (Device.OpenUri records them).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    public partial class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);

        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        public object FindByName(string name)
        {
            return _names.TryGetValue(name, out var o) ? o : null;
        }

        public void RegisterName(string name, object scopedElement)
        {
            if (_names.ContainsKey(name))
            {
                throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            }
            _names[name] = scopedElement;
            if (scopedElement is Element e && e.StyleId == null)
            {
                e.StyleId = name;
            }
        }

        public void UnregisterName(string name)
        {
            _names.Remove(name);
        }

        public static INameScope GetNameScope(BindableObject bindable)
        {
            return (INameScope)bindable.GetValue(NameScopeProperty);
        }

        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (bindable.GetValue(NameScopeProperty) == null)
            {
                bindable.SetValue(NameScopeProperty, value);
            }
        }

        // The x:Name an element was registered under (the phone shows it).
        public static string GetName(Element element)
        {
            return element.StyleId;
        }
    }

    public static partial class UiThread
    {
        sealed class Timer
        {
            public long Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
        }

        sealed class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                BeginInvoke(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                Invoke(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref _pendingAsync);
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref _pendingAsync);
                Touch();
            }
        }

        // Counts the HTTP requests in flight (HttpClient reports them through its diagnostic listener).
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut"));
                }
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key.EndsWith(".Start"))
                {
                    Interlocked.Increment(ref _http);
                }
                else if (e.Key.EndsWith(".Stop"))
                {
                    Interlocked.Decrement(ref _http);
                    Touch();
                }
            }

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }

        // Follows the tasks run on the thread pool (Task.Run and the like) from when they are queued until their code ends, from the runtime's task events.
        sealed class TaskWatch : EventListener
        {
            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Threading.Tasks.TplEventSource")
                {
                    EnableEvents(source, EventLevel.Informational, (EventKeywords)0x42);
                }
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventId < 7 || e.EventId > 9)
                {
                    return;
                }
                var id = (int)e.Payload[e.PayloadNames.IndexOf("TaskID")];
                lock (_tasks)
                {
                    if (e.EventId != 9)
                    {
                        _tasks.TryAdd(id, _clock.ElapsedMilliseconds);
                    }
                    else if (_tasks.Remove(id))
                    {
                        Touch();
                    }
                }
            }
        }

        static readonly Dictionary<int, long> _tasks = new Dictionary<int, long>();
        static TaskWatch _taskWatch;
        static readonly object _lock = new object();
        static readonly Queue<Action> _queue = new Queue<Action>();
        static readonly List<Timer> _timers = new List<Timer>();
        static readonly Stopwatch _clock = Stopwatch.StartNew();
        static readonly ConcurrentQueue<Exception> _errors = new ConcurrentQueue<Exception>();
        static Thread _thread;
        static int _running;
        static int _pendingAsync;
        static int _http;
        static long _lastActivity;

        public static TimeSpan SettlePeriod { get; set; } = TimeSpan.FromMilliseconds(
            int.TryParse(Environment.GetEnvironmentVariable("DALLATO_SETTLE_MS"), out var ms) ? ms : 400);

        public static TimeSpan AsyncGrace { get; set; } = TimeSpan.FromSeconds(1);

        public static SynchronizationContext SynchronizationContext { get; } = new Context();

        public static Thread Thread
        {
            get
            {
                Start();
                return _thread;
            }
        }

        public static bool IsInvokeRequired => Thread.CurrentThread != Thread;

        public static int PendingAsyncOperations => Volatile.Read(ref _pendingAsync);
        public static int HttpRequestsInFlight => Volatile.Read(ref _http);

        public static IReadOnlyList<Exception> Errors => _errors.ToArray();

        public static event Action<Exception> UnhandledException;

        public static void Start()
        {
            lock (_lock)
            {
                if (_thread != null)
                {
                    return;
                }
                DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
                _taskWatch = new TaskWatch();
                _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
                _thread.Start();
            }
        }

        static void Touch()
        {
            Interlocked.Exchange(ref _lastActivity, _clock.ElapsedMilliseconds);
        }

        public static void BeginInvoke(Action action)
        {
            Start();
            lock (_lock)
            {
                _queue.Enqueue(action);
                Touch();
                Monitor.PulseAll(_lock);
            }
        }

        // Runs 'action' now when on the UI thread, else posts it there.
        public static void Run(Action action)
        {
            if (IsInvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        public static void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        public static T Invoke<T>(Func<T> func)
        {
            if (!IsInvokeRequired)
            {
                return func();
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvoke(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Start();
            lock (_lock)
            {
                _timers.Add(new Timer { Due = _clock.ElapsedMilliseconds + (long)interval.TotalMilliseconds, Interval = interval, Callback = callback });
                Monitor.PulseAll(_lock);
            }
        }

        public static void ReportError(Exception e)
        {
            _errors.Enqueue(e);
            UnhandledException?.Invoke(e);
        }

        public static void ClearErrors()
        {
            while (_errors.TryDequeue(out _))
            {
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
            while (true)
            {
                Action next = null;
                Timer timer = null;
                lock (_lock)
                {
                    while (true)
                    {
                        if (_queue.Count > 0)
                        {
                            next = _queue.Dequeue();
                            break;
                        }
                        var now = _clock.ElapsedMilliseconds;
                        timer = _timers.Where(t => t.Due <= now).OrderBy(t => t.Due).FirstOrDefault();
                        if (timer != null)
                        {
                            _timers.Remove(timer);
                            break;
                        }
                        var wait = _timers.Count == 0 ? 1000 : Math.Max(1, _timers.Min(t => t.Due) - now);
                        Monitor.Wait(_lock, (int)Math.Min(wait, 1000));
                    }
                    _running++;
                }
                try
                {
                    if (next != null)
                    {
                        next();
                    }
                    else if (timer.Callback())
                    {
                        lock (_lock)
                        {
                            timer.Due = _clock.ElapsedMilliseconds + (long)timer.Interval.TotalMilliseconds;
                            _timers.Add(timer);
                        }
                    }
                }
                catch (Exception e)
                {
                    ReportError(e);
                }
                finally
                {
                    lock (_lock)
                    {
                        _running--;
                    }
                    if (next != null)
                    {
                        Touch();
                    }
                }
            }
        }

        // A task's code has been running on the thread pool for less than 10 s (one that blocks longer is not waited for).
        static bool BackgroundTaskRunning(long now)
        {
            lock (_tasks)
            {
                return _tasks.Values.Any(start => now - start < 10000);
            }
        }

        // True once the UI thread is idle: nothing queued or running, no HTTP request in flight, no Task.Run code running (up
        // to 10 s), quiet for the settle period, no async-void work pending (unless quiet for AsyncGrace: it may be a loop on
        // Task.Delay), and no timer (of an interval not shorter than the settle period) due within it. False after the timeout.
        public static bool WaitIdle(TimeSpan? settle = null, TimeSpan? timeout = null)
        {
            Start();
            var quiet = (long)(settle ?? SettlePeriod).TotalMilliseconds;
            var end = _clock.ElapsedMilliseconds + (long)(timeout ?? TimeSpan.FromSeconds(30)).TotalMilliseconds;
            while (true)
            {
                var now = _clock.ElapsedMilliseconds;
                lock (_lock)
                {
                    var since = now - Interlocked.Read(ref _lastActivity);
                    var busy = _queue.Count > 0 || _running > 0 || since < quiet || _http > 0 || BackgroundTaskRunning(now)
                        || (_pendingAsync > 0 && since < AsyncGrace.TotalMilliseconds)
                        || _timers.Any(t => t.Due <= now + quiet && t.Interval.TotalMilliseconds >= quiet);
                    if (!busy)
                    {
                        return true;
                    }
                }
                if (now > end)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
        }
    }

    public enum PageDialogKind
    {
        Alert,
        ActionSheet
    }

    // An alert or action sheet the app opened and the user has not answered yet.
    public partial class PageDialog
    {
        static readonly List<PageDialog> _open = new List<PageDialog>();
        readonly TaskCompletionSource<string> _answer = new TaskCompletionSource<string>();

        internal PageDialog(Page page, PageDialogKind kind, string title, string message, string accept, string cancel, string destruction,
            IEnumerable<string> buttons)
        {
            Page = page;
            Kind = kind;
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
            Destruction = destruction;
            var all = new List<string>();
            if (kind == PageDialogKind.Alert)
            {
                if (accept != null)
                {
                    all.Add(accept);
                }
                if (cancel != null)
                {
                    all.Add(cancel);
                }
            }
            else
            {
                if (destruction != null)
                {
                    all.Add(destruction);
                }
                all.AddRange(buttons?.Where(b => b != null) ?? Enumerable.Empty<string>());
                if (cancel != null)
                {
                    all.Add(cancel);
                }
            }
            Buttons = all;
            lock (_open)
            {
                _open.Add(this);
            }
            Opened?.Invoke(this);
        }

        public static event Action<PageDialog> Opened;

        public static IReadOnlyList<PageDialog> Open
        {
            get
            {
                lock (_open)
                {
                    return _open.ToList();
                }
            }
        }

        public static PageDialog Current => Open.LastOrDefault();

        public Page Page { get; }
        public PageDialogKind Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        public string Destruction { get; }
        public IReadOnlyList<string> Buttons { get; }
        internal Task<string> Result => _answer.Task;

        // Presses a button (matched by text, case-insensitive). Returns false if there is no such button.
        public bool Answer(string button)
        {
            var b = Buttons.FirstOrDefault(x => x == button) ?? Buttons.FirstOrDefault(x => string.Equals(x, button, StringComparison.OrdinalIgnoreCase));
            if (b == null)
            {
                return false;
            }
            Close(b);
            return true;
        }

        // Back button / tap outside: an alert answers its cancel button, an action sheet answers cancel (or null).
        public void Dismiss()
        {
            Close(Cancel);
        }

        void Close(string button)
        {
            lock (_open)
            {
                if (!_open.Remove(this))
                {
                    return;
                }
            }
            _answer.TrySetResult(button);
        }
    }

    public static partial class OpenedUris
    {
        static readonly List<Uri> _all = new List<Uri>();

        public static event Action<Uri> Opened;

        public static IReadOnlyList<Uri> All
        {
            get
            {
                lock (_all)
                {
                    return _all.ToList();
                }
            }
        }

        internal static void Add(Uri uri)
        {
            lock (_all)
            {
                _all.Add(uri);
            }
            Opened?.Invoke(uri);
        }
    }
}
