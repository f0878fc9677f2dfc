// Stand-in for Xamarin.Forms: pages, navigation (stack and modal stack), Application (lifecycle, resources, persisted Properties).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public partial class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = Bp<Page, string>(nameof(Title));
        public static readonly BindableProperty IsBusyProperty = Bp<Page, bool>(nameof(IsBusy));
        public static readonly BindableProperty PaddingProperty = Bp<Page, Thickness>(nameof(Padding));
        public static readonly BindableProperty BackgroundImageSourceProperty = Bp<Page, ImageSource>(nameof(BackgroundImageSource));

        bool _appeared;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }
        public string BackgroundImage { get => (BackgroundImageSource as FileImageSource)?.File; set => BackgroundImageSource = value; }

        // True between Appearing and Disappearing.
        public bool HasAppeared => _appeared;

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        protected virtual bool OnBackButtonPressed()
        {
            var app = Parent as Application;
            if (app != null && app.ModalStack.LastOrDefault() == this)
            {
                app.PopModal();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Empty in this stub, so nothing is laid out; Xamarin.Forms lays the page's content out
        /// again here.
        /// </summary>
        public void ForceLayout()
        {
        }

        public void SendAppearing()
        {
            if (_appeared)
            {
                return;
            }
            _appeared = true;
            // Xamarin.Forms does not size the page here; this stub gives it the configured screen
            // size. Unlike Xamarin.Forms, this method also does not pass Appearing on to a
            // NavigationPage's current page; Application.UpdateVisiblePages calls it for each page
            // of the visible chain instead.
            AllocateSize(Application.ScreenWidth, Application.ScreenHeight);
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        public void SendDisappearing()
        {
            if (!_appeared)
            {
                return;
            }
            _appeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        // The system back button reached this page: true when something handled it (a pop, or the page's own override).
        public bool SendBackButtonPressed()
        {
            return OnBackButtonPressed();
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return new PageDialog(this, PageDialogKind.Alert, title, message, null, cancel, null, null).Result;
        }

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var answer = await new PageDialog(this, PageDialogKind.Alert, title, message, accept, cancel, null, null).Result;
            return answer != null && answer == accept;
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            return new PageDialog(this, PageDialogKind.ActionSheet, title, null, null, cancel, destruction, buttons).Result;
        }
    }

    public partial class TemplatedPage : Page
    {
    }

    [ContentProperty(nameof(Content))]
    public partial class ContentPage : TemplatedPage
    {
        public static readonly BindableProperty ContentProperty = Bp<ContentPage, View>(nameof(Content), changed: (b, o, n) => ((Element)b).Swap((Element)o, (Element)n));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        public override IReadOnlyList<Element> LogicalChildren => Content == null ? base.LogicalChildren : base.LogicalChildren.Append(Content).ToList();
    }

    public partial class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page)
        {
            Page = page;
        }

        public Page Page { get; }
    }

    public partial class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(Page), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(Page), true);
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.CreateAttached("BackButtonTitle", typeof(string), typeof(Page), null);
        public static readonly BindableProperty BarBackgroundColorProperty = Bp<NavigationPage, Color>(nameof(BarBackgroundColor), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = Bp<NavigationPage, Color>(nameof(BarTextColor), Color.Default);

        readonly List<Page> _stack = new List<Page>();

        public NavigationPage()
        {
        }

        public NavigationPage(Page root)
        {
            Push(root);
        }

        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;
        public event EventHandler<NavigationEventArgs> PoppedToRoot;

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Page CurrentPage => _stack.LastOrDefault();
        public Page RootPage => _stack.FirstOrDefault();
        public IEnumerable<Page> Pages => _stack.ToList();
        public int StackDepth => _stack.Count;
        internal IReadOnlyList<Page> Stack => _stack.ToList();

        public override IReadOnlyList<Element> LogicalChildren => base.LogicalChildren.Concat(_stack).ToList();

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasBackButton(Page page) => (bool)page.GetValue(HasBackButtonProperty);
        public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static string GetBackButtonTitle(BindableObject page) => (string)page.GetValue(BackButtonTitleProperty);
        public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);

        void Push(Page page)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            if (_stack.Contains(page))
            {
                throw new InvalidOperationException("Page must not already have a parent.");
            }
            _stack.Add(page);
            Adopt(page);
            if (page.Navigation is NavigationProxy proxy && proxy.Pending.Count > 0)
            {
                var waiting = proxy.Pending.ToList();
                proxy.Pending.Clear();
                waiting.ForEach(Push);
            }
        }

        public Task PushAsync(Page page)
        {
            return PushAsync(page, true);
        }

        public Task PushAsync(Page page, bool animated)
        {
            Push(page);
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            Application.Current?.UpdateVisiblePages();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            return PopAsync(true);
        }

        public Task<Page> PopAsync(bool animated)
        {
            if (_stack.Count <= 1)
            {
                return Task.FromResult<Page>(null);
            }
            var page = _stack[_stack.Count - 1];
            _stack.RemoveAt(_stack.Count - 1);
            Application.Current?.UpdateVisiblePages();
            Release(page);
            Popped?.Invoke(this, new NavigationEventArgs(page));
            return Task.FromResult(page);
        }

        public Task PopToRootAsync()
        {
            return PopToRootAsync(true);
        }

        public Task PopToRootAsync(bool animated)
        {
            if (_stack.Count <= 1)
            {
                return Task.CompletedTask;
            }
            var popped = _stack.Skip(1).ToList();
            _stack.RemoveRange(1, _stack.Count - 1);
            Application.Current?.UpdateVisiblePages();
            foreach (var p in popped)
            {
                Release(p);
            }
            // Xamarin.Forms raises this with PoppedToRootEventArgs, which also lists the popped
            // pages; this stub passes only the root page.
            PoppedToRoot?.Invoke(this, new NavigationEventArgs(RootPage));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unlike Xamarin.Forms, which throws ArgumentException when page is already in the stack,
        /// this stub checks only before and will insert a duplicate.
        /// </summary>
        public void InsertPageBefore(Page page, Page before)
        {
            var i = _stack.IndexOf(before);
            if (i < 0)
            {
                throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
            }
            _stack.Insert(i, page);
            Adopt(page);
        }

        public void RemovePage(Page page)
        {
            // When page is both the current and the root page, Xamarin.Forms throws
            // InvalidOperationException; here PopAsync just returns null and the page stays.
            if (page == CurrentPage)
            {
                PopAsync();
                return;
            }
            if (_stack.Remove(page))
            {
                Release(page);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
            {
                return true;
            }
            if (_stack.Count > 1)
            {
                PopAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }

    public partial class Shell : Page
    {
        public static readonly BindableProperty NavBarIsVisibleProperty = BindableProperty.CreateAttached("NavBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty TabBarIsVisibleProperty = BindableProperty.CreateAttached("TabBarIsVisible", typeof(bool), typeof(Shell), true);

        public static bool GetNavBarIsVisible(BindableObject obj) => (bool)obj.GetValue(NavBarIsVisibleProperty);
        public static void SetNavBarIsVisible(BindableObject obj, bool value) => obj.SetValue(NavBarIsVisibleProperty, value);
        public static bool GetTabBarIsVisible(BindableObject obj) => (bool)obj.GetValue(TabBarIsVisibleProperty);
        public static void SetTabBarIsVisible(BindableObject obj, bool value) => obj.SetValue(TabBarIsVisibleProperty, value);
    }

    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    // The Navigation of any element: its nearest NavigationPage for the stack, the application for the modal stack.
    internal sealed partial class NavigationProxy : INavigation
    {
        readonly Element _owner;

        public NavigationProxy(Element owner)
        {
            _owner = owner;
        }

        NavigationPage Nav
        {
            get
            {
                for (var e = _owner; e != null; e = e.Parent)
                {
                    if (e is NavigationPage np)
                    {
                        return np;
                    }
                }
                return null;
            }
        }

        NavigationPage Required => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        static Application App => Application.Current ?? throw new InvalidOperationException("No Application is running.");

        public IReadOnlyList<Page> ModalStack => Application.Current?.ModalStack ?? new List<Page>();
        public IReadOnlyList<Page> NavigationStack => Nav?.Stack ?? new List<Page>();

        public void InsertPageBefore(Page page, Page before) => Required.InsertPageBefore(page, before);
        public Task<Page> PopAsync() => Required.PopAsync(true);
        public Task<Page> PopAsync(bool animated) => Required.PopAsync(animated);
        public Task<Page> PopModalAsync() => Task.FromResult(App.PopModal());
        public Task<Page> PopModalAsync(bool animated) => PopModalAsync();
        public Task PopToRootAsync() => Required.PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) => Required.PopToRootAsync(animated);
        public Task PushAsync(Page page) => PushAsync(page, true);

        // As in Xamarin.Forms: a page pushed before its owner page is in a NavigationPage waits, and is pushed when the owner gets there.
        internal readonly List<Page> Pending = new List<Page>();

        public Task PushAsync(Page page, bool animated)
        {
            if (Nav == null && _owner is Page)
            {
                Pending.Add(page);
                return Task.CompletedTask;
            }
            return Required.PushAsync(page, animated);
        }

        public Task PushModalAsync(Page page) => App.PushModal(page);
        public Task PushModalAsync(Page page, bool animated) => App.PushModal(page);
        public void RemovePage(Page page) => Required.RemovePage(page);
    }

    public partial class Application : Element
    {
        static Application _current;
        readonly List<Page> _modal = new List<Page>();
        List<Page> _visible = new List<Page>();
        Page _mainPage;
        ResourceDictionary _resources;
        Dictionary<string, object> _properties;
        bool _shown;

        public Application()
        {
            Current = this;
            Navigation = new NavigationProxy(this);
        }

        public static Application Current
        {
            get { return _current; }
            set { _current = value; }
        }

        // The screen size pages get when they appear (no layout is computed).
        public static double ScreenWidth { get; set; } = 360;
        public static double ScreenHeight { get; set; } = 640;

        public INavigation Navigation { get; }

        public Page MainPage
        {
            get { return _mainPage; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                if (_mainPage == value)
                {
                    return;
                }
                OnPropertyChanging();
                var old = _mainPage;
                _mainPage = value;
                Release(old);
                Adopt(value);
                UpdateVisiblePages();
                OnPropertyChanged();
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
                _resources = value;
                if (value != null)
                {
                    value.ValuesChanged += (s, e) => OnResourcesChangedInTree();
                }
                OnResourcesChangedInTree();
            }
        }

        internal override ResourceDictionary ResourcesIfCreated => _resources;

        public IReadOnlyList<Page> ModalStack => _modal.ToList();

        public override IReadOnlyList<Element> LogicalChildren => (_mainPage == null ? new List<Element>() : new List<Element> { _mainPage }).Concat(_modal).ToList();

        // What the user sees: the top modal page, else MainPage, down through NavigationPage.CurrentPage.
        public Page VisiblePage => VisibleChain().LastOrDefault();

        // Where the app's files go: DALLATO_DATA, else a folder under the temp folder.
        public static string DataFolder
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("DALLATO_DATA");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Path.GetTempPath(), "DallaTo");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        static string PropertiesFile => Path.Combine(DataFolder, "properties.json");

        public IDictionary<string, object> Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = LoadProperties();
                }
                return _properties;
            }
        }

        static Dictionary<string, object> LoadProperties()
        {
            var result = new Dictionary<string, object>();
            try
            {
                if (!File.Exists(PropertiesFile))
                {
                    return result;
                }
                using (var doc = JsonDocument.Parse(File.ReadAllText(PropertiesFile)))
                {
                    foreach (var p in doc.RootElement.EnumerateObject())
                    {
                        var type = Type.GetType(p.Value.GetProperty("type").GetString());
                        if (type != null)
                        {
                            result[p.Name] = p.Value.GetProperty("value").Deserialize(type);
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is InvalidOperationException || e is NotSupportedException)
            {
            }
            return result;
        }

        public Task SavePropertiesAsync()
        {
            var data = new Dictionary<string, object>();
            foreach (var pair in Properties.ToList())
            {
                if (pair.Value != null)
                {
                    data[pair.Key] = new Dictionary<string, object> { ["type"] = TypeName(pair.Value.GetType()), ["value"] = pair.Value };
                }
            }
            lock (PropertiesFile)
            {
                File.WriteAllText(PropertiesFile, JsonSerializer.Serialize(data));
            }
            return Task.CompletedTask;
        }

        static string TypeName(Type t)
        {
            return t.Assembly == typeof(object).Assembly ? t.FullName : t.AssemblyQualifiedName;
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        // The phone shows the app: OnStart, then the visible page appears.
        public void SendStart()
        {
            OnStart();
            _shown = true;
            UpdateVisiblePages();
        }

        // The app goes to the background: its pages disappear, OnSleep, Properties are saved.
        public void SendSleep()
        {
            _shown = false;
            UpdateVisiblePages();
            OnSleep();
            SavePropertiesAsync();
        }

        public void SendResume()
        {
            OnResume();
            _shown = true;
            UpdateVisiblePages();
        }

        // The system back button: the top page handles it (NavigationPage pops, a modal page is popped). False when nothing did.
        public bool SendBackButtonPressed()
        {
            var top = _modal.LastOrDefault() ?? _mainPage;
            return top != null && top.SendBackButtonPressed();
        }

        /// <summary>
        /// Xamarin.Forms asks the platform to close the app; this stub only sends the app to sleep,
        /// which hides its pages and saves Properties.
        /// </summary>
        public void Quit()
        {
            SendSleep();
        }

        internal Task PushModal(Page page)
        {
            _modal.Add(page);
            Adopt(page);
            UpdateVisiblePages();
            return Task.CompletedTask;
        }

        internal Page PopModal()
        {
            if (_modal.Count == 0)
            {
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            }
            var page = _modal[_modal.Count - 1];
            _modal.RemoveAt(_modal.Count - 1);
            UpdateVisiblePages();
            Release(page);
            return page;
        }

        List<Page> VisibleChain()
        {
            var chain = new List<Page>();
            var page = _modal.LastOrDefault() ?? _mainPage;
            while (page != null)
            {
                chain.Add(page);
                page = (page as NavigationPage)?.CurrentPage;
            }
            return chain;
        }

        // Raises Disappearing on pages no longer shown (innermost first) and Appearing on newly shown ones (outermost first).
        internal void UpdateVisiblePages()
        {
            var now = _shown ? VisibleChain() : new List<Page>();
            var old = _visible;
            _visible = now;
            foreach (var p in Enumerable.Reverse(old).Where(p => !now.Contains(p)))
            {
                p.SendDisappearing();
            }
            foreach (var p in now.Where(p => !old.Contains(p)))
            {
                if (_visible.Contains(p))
                {
                    p.SendAppearing();
                }
            }
        }
    }
}
