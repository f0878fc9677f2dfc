// Stand-in for Xamarin.Forms: Device (one UI thread, timers, OpenUri), Command, MessagingCenter, DependencyService, OnPlatform.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static partial class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";
        public const string macOS = "macOS";
        public const string GTK = "GTK";
        public const string Tizen = "Tizen";
        public const string WPF = "WPF";

        /// <summary>
        /// Always Android in this stub, whereas Xamarin.Forms reports the platform the app is
        /// actually running on.
        /// </summary>
        public static string RuntimePlatform => Android;
        public static bool IsInvokeRequired => UiThread.IsInvokeRequired;

        public static void BeginInvokeOnMainThread(Action action)
        {
            UiThread.BeginInvoke(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            return InvokeOnMainThreadAsync(() =>
            {
                action();
                return true;
            });
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            var tcs = new TaskCompletionSource<T>();
            BeginInvokeOnMainThread(() =>
            {
                try
                {
                    tcs.SetResult(func());
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            return tcs.Task;
        }

        // Calls 'callback' on the UI thread every 'interval' (real time) until it returns false.
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            UiThread.StartTimer(interval, callback);
        }

        // Nothing is opened here: the URI is recorded (Internals.OpenedUris) for the phone to show.
        public static void OpenUri(Uri uri)
        {
            OpenedUris.Add(uri);
        }

        public static T OnPlatform<T>(T iOS, T Android, T WinPhone)
        {
            // The iOS and WinPhone arguments are ignored here, whereas Xamarin.Forms picks the
            // argument that matches the running platform.
            return Android;
        }

        // Android's sizes in Xamarin.Forms.
        public static double GetNamedSize(NamedSize size, Element targetElement)
        {
            return GetNamedSize(size, targetElement?.GetType() ?? typeof(Label), false);
        }

        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            return GetNamedSize(size, targetElementType, false);
        }

        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            return new double[] { 14, 10, 14, 17, 22, 16, 96, 24, 16, 12 }[(int)size];
        }
    }

    public partial class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action execute) : this(o => execute())
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
        }

        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute)
        {
            _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute())
        {
            if (execute == null || canExecute == null)
            {
                throw new ArgumentNullException(execute == null ? nameof(execute) : nameof(canExecute));
            }
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public void ChangeCanExecute()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed partial class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o =>
        {
            if (IsValid(o))
            {
                execute((T)o);
            }
        })
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
        }

        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o =>
        {
            if (IsValid(o))
            {
                execute((T)o);
            }
        }, o => IsValid(o) && canExecute((T)o))
        {
            if (execute == null || canExecute == null)
            {
                throw new ArgumentNullException(execute == null ? nameof(execute) : nameof(canExecute));
            }
        }

        static bool IsValid(object o)
        {
            if (o == null)
            {
                return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
            }
            return o is T;
        }
    }

    // Subscriptions are keyed by message, sender type and argument type; subscribers are held weakly, as in Xamarin.Forms.
    public partial class MessagingCenter
    {
        sealed class Subscription
        {
            public WeakReference Subscriber;
            public object Source;
            public Action<object, object> Callback;
        }

        static readonly Dictionary<(string, Type, Type), List<Subscription>> _subs = new Dictionary<(string, Type, Type), List<Subscription>>();

        static void Add(object subscriber, string message, Type sender, Type args, object source, Action<object, object> callback)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException(nameof(subscriber));
            }
            lock (_subs)
            {
                var key = (message, sender, args);
                if (!_subs.TryGetValue(key, out var list))
                {
                    _subs[key] = list = new List<Subscription>();
                }
                list.Add(new Subscription { Subscriber = new WeakReference(subscriber), Source = source, Callback = callback });
            }
        }

        static void Raise(object sender, string message, Type senderType, Type argsType, object args)
        {
            List<Subscription> list;
            lock (_subs)
            {
                if (!_subs.TryGetValue((message, senderType, argsType), out var all))
                {
                    return;
                }
                all.RemoveAll(s => !s.Subscriber.IsAlive);
                list = all.ToList();
            }
            foreach (var s in list)
            {
                if (s.Subscriber.IsAlive && (s.Source == null || ReferenceEquals(s.Source, sender)))
                {
                    s.Callback(sender, args);
                }
            }
        }

        static void Remove(object subscriber, string message, Type sender, Type args)
        {
            lock (_subs)
            {
                if (_subs.TryGetValue((message, sender, args), out var list))
                {
                    list.RemoveAll(s => !s.Subscriber.IsAlive || ReferenceEquals(s.Subscriber.Target, subscriber));
                }
            }
        }

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            // A null sender or message is not rejected here, whereas Xamarin.Forms throws
            // ArgumentNullException for either.
            Raise(sender, message, typeof(TSender), typeof(TArgs), args);
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            Raise(sender, message, typeof(TSender), null, null);
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            // A null callback is not rejected here, whereas Xamarin.Forms throws
            // ArgumentNullException when subscribing. In this stub the failure shows up only
            // later, as a NullReferenceException when a matching message is sent.
            Add(subscriber, message, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));
        }

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            Add(subscriber, message, typeof(TSender), null, source, (s, a) => callback((TSender)s));
        }

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
            Remove(subscriber, message, typeof(TSender), typeof(TArgs));
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            Remove(subscriber, message, typeof(TSender), null);
        }

    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public partial class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType)
        {
            Implementor = implementorType;
        }

        internal Type Implementor { get; }
    }

    // Implementations come from Register calls and from [assembly: Dependency(typeof(X))] in the loaded assemblies.
    public static partial class DependencyService
    {
        static readonly List<Type> _types = new List<Type>();
        static readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        static readonly Dictionary<Type, Type> _mapped = new Dictionary<Type, Type>();
        static readonly HashSet<Assembly> _scanned = new HashSet<Assembly>();

        public static void Register<T>() where T : class
        {
            lock (_types)
            {
                if (!_types.Contains(typeof(T)))
                {
                    _types.Add(typeof(T));
                }
            }
        }

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (_types)
            {
                _mapped[typeof(T)] = typeof(TImpl);
            }
        }

        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (_types)
            {
                _mapped[typeof(T)] = instance.GetType();
                _instances[typeof(T)] = instance;
            }
        }

        public static T Resolve<T>(DependencyFetchTarget fallbackFetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            return Get<T>(fallbackFetchTarget);
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (_types)
            {
                Scan();
                if (!_mapped.TryGetValue(typeof(T), out var impl))
                {
                    impl = _types.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                }
                if (impl == null)
                {
                    return null;
                }
                if (fetchTarget == DependencyFetchTarget.NewInstance)
                {
                    return (T)Activator.CreateInstance(impl);
                }
                if (!_instances.TryGetValue(typeof(T), out var instance))
                {
                    // Reusing any cached instance of the same implementing type means that two
                    // interfaces resolved to one class share a single object in this stub.
                    // Xamarin.Forms keeps a separate global instance for each requested interface
                    // type.
                    instance = _instances.Values.FirstOrDefault(i => i.GetType() == impl) ?? Activator.CreateInstance(impl);
                    _instances[typeof(T)] = instance;
                }
                return (T)instance;
            }
        }

        static void Scan()
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!_scanned.Add(a) || a.IsDynamic)
                {
                    continue;
                }
                foreach (var d in a.GetCustomAttributes<DependencyAttribute>())
                {
                    if (!_types.Contains(d.Implementor))
                    {
                        _types.Add(d.Implementor);
                    }
                }
            }
        }
    }

    [ContentProperty(nameof(Platforms))]
    public partial class OnPlatform<T>
    {
        public OnPlatform()
        {
        }

        public T Default { get; set; }
        public IList<On> Platforms { get; } = new List<On>();

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            foreach (var on in onPlatform.Platforms)
            {
                if (on.Platform != null && on.Platform.Contains(Device.RuntimePlatform))
                {
                    return TypeConversion.TryConvert(on.Value, typeof(T), out var v) ? (T)v : onPlatform.Default;
                }
            }
            return onPlatform.Default;
        }
    }

    [ContentProperty(nameof(Value))]
    public sealed partial class On
    {
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

}
