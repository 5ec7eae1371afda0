// Stand-in for Xamarin.Forms (Application, DependencyService), written from the program's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>The application: its main page, its modal pages and its life cycle, which a host drives with SendStart, SendSleep and SendResume.</summary>
    public class Application : Element
    {
        private static Application _current;
        private readonly List<Page> _modalPages = new List<Page>();
        private Page _mainPage;
        private ResourceDictionary _resources;

        public Application()
        {
            _current = this;
        }

        public static Application Current
        {
            get { return _current; }
            set { _current = value; }
        }

        public Page MainPage
        {
            get { return _mainPage; }
            set
            {
                // Null is accepted and simply clears the main page; Xamarin.Forms throws
                // ArgumentNullException for null.
                if (_mainPage == value)
                {
                    return;
                }
                OnPropertyChanging(nameof(MainPage));
                Page old = _mainPage;
                if (old != null)
                {
                    old.SendDisappearing();
                    RemoveLogicalChild(old);
                }
                _mainPage = value;
                if (value != null)
                {
                    AddLogicalChild(value);
                    if (_modalPages.Count == 0)
                    {
                        value.SendAppearing();
                    }
                }
                OnPropertyChanged(nameof(MainPage));
            }
        }

        /// <summary>The application's resources (XAML "Resources"); not public, so that the program's own Resources classes keep their simple name.</summary>
        internal ResourceDictionary LocalResources
        {
            get { return _resources ?? (_resources = new ResourceDictionary()); }
            set { _resources = value; }
        }

        /// <summary>The page the user sees: the top modal page (or else the main page), down through navigation and tabbed pages.</summary>
        public Page VisiblePage
        {
            get
            {
                Page page = VisibleRoot;
                while (page is IPageContainer<Page> container && container.CurrentPage != null)
                {
                    page = container.CurrentPage;
                }
                return page;
            }
        }

        internal Page VisibleRoot
        {
            get
            {
                lock (_modalPages)
                {
                    return _modalPages.LastOrDefault() ?? _mainPage;
                }
            }
        }

        internal List<Page> ModalPages
        {
            get { return _modalPages; }
        }

        public IPlatformElementConfiguration<T, Application> On<T>() where T : IConfigPlatform
        {
            return new PlatformElementConfiguration<T, Application>(this);
        }

        public void SendStart()
        {
            OnStart();
        }

        public void SendSleep()
        {
            OnSleep();
        }

        public void SendResume()
        {
            OnResume();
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
    }

    public enum DependencyFetchTarget
    {
        GlobalInstance,
        NewInstance
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType)
        {
            Implementor = implementorType;
        }

        internal Type Implementor { get; }
    }

    /// <summary>Finds the class that implements an interface: registered ones, and those named by [assembly: Dependency(typeof(X))].</summary>
    public static class DependencyService
    {
        private static readonly List<Type> Registered = new List<Type>();
        private static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
        private static bool _scanned;

        public static void Register<T>() where T : class
        {
            Register(typeof(T));
        }

        /// <summary>
        /// Only TImpl is recorded, not tied to T, so Get&lt;T&gt; returns whichever registered type
        /// implementing T was added first; Xamarin.Forms maps T to TImpl directly.
        /// </summary>
        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            Register(typeof(TImpl));
        }

        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (Registered)
            {
                Instances[typeof(T)] = instance;
            }
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (Registered)
            {
                object instance;
                if (fetchTarget == DependencyFetchTarget.GlobalInstance && Instances.TryGetValue(typeof(T), out instance))
                {
                    return (T)instance;
                }
                ScanAssemblies();
                Type implementor = Registered.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                if (implementor == null)
                {
                    return null;
                }
                instance = Activator.CreateInstance(implementor, true);
                if (fetchTarget == DependencyFetchTarget.GlobalInstance)
                {
                    Instances[typeof(T)] = instance;
                }
                return (T)instance;
            }
        }

        private static void Register(Type type)
        {
            lock (Registered)
            {
                if (!Registered.Contains(type))
                {
                    Registered.Add(type);
                }
            }
        }

        private static void ScanAssemblies()
        {
            if (_scanned)
            {
                return;
            }
            _scanned = true;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (DependencyAttribute attribute in assembly.GetCustomAttributes<DependencyAttribute>())
                {
                    if (!Registered.Contains(attribute.Implementor))
                    {
                        Registered.Add(attribute.Implementor);
                    }
                }
            }
        }
    }
}
