// Stand-in for Xamarin.Forms.Platform.Android (the platform: a renderer for each element of the shown pages), written from the program's callers.
// Nothing is drawn; a shown top page (main or modal) is laid out at the screen's size. When a page of the loaded application
// appears (main page set, navigation or modal push and pop, tab change) the platform walks its element tree and creates, once,
// the registered renderer of each element that has one (SetElement, then the element's property changes go to
// OnElementPropertyChanged); elements added later to a followed tree get
// theirs too, and the renderers of elements that leave the application's tree (popped, removed, replaced) are disposed.
// The renderers' views are the children of the activity's content view. Host hook: Platform.GetRenderer(element).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Android.App;
using Android.Content;
using Android.Widget;
using AView = Android.Views.View;
using FormsApplication = Xamarin.Forms.Application;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    public static class Platform
    {
        private static readonly object Lock = new object();
        private static readonly Dictionary<VisualElement, IVisualElementRenderer> Renderers = new Dictionary<VisualElement, IVisualElementRenderer>();
        private static readonly HashSet<Element> Followed = new HashSet<Element>();
        private static Context _context;
        private static FormsApplication _application;
        private static FrameLayout _root;

        static Platform()
        {
            Page.AnyAppearing += OnPageAppearing;
            Page.AnyDisappearing += OnPageDisappearing;
        }

        /// <summary>The renderer made for the element, or null when it has none (no renderer registered, or not on a shown page).</summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            lock (Lock)
            {
                IVisualElementRenderer renderer;
                return element != null && Renderers.TryGetValue(element, out renderer) ? renderer : null;
            }
        }

        /// <summary>Shows the application in the activity: follows its shown pages from now on.</summary>
        internal static void Attach(Context activity, FormsApplication application)
        {
            lock (Lock)
            {
                Release(Followed.ToList());
                _context = activity;
                _application = application;
                _root = new FrameLayout(activity);
                (activity as Activity)?.SetContentView(_root);
                Follow(application);
                foreach (Page modal in ModalPages())
                {
                    Follow(modal);
                }
            }

            Page shown = application.VisibleRoot;
            if (shown != null && !shown.HasAppeared)
            {
                shown.SendAppearing();
            }
        }

        /// <summary>The activity goes: every renderer is disposed.</summary>
        internal static void Detach(Context activity)
        {
            lock (Lock)
            {
                if (_context != activity)
                {
                    return;
                }

                Release(Followed.ToList());
                _context = null;
                _application = null;
                _root = null;
            }
        }

        private static void OnPageAppearing(object sender, EventArgs e)
        {
            lock (Lock)
            {
                var page = (Page)sender;
                if (_application != null && IsInApplication(page))
                {
                    Follow(page);
                }
            }

            LayOutOnScreen((Page)sender);
        }

        /// <summary>A shown top page (the main page or a modal page) fills the screen.</summary>
        private static void LayOutOnScreen(Page page)
        {
            if (_application == null || (page != _application.MainPage && !ModalPages().Contains(page)))
            {
                return;
            }

            var metrics = global::Android.Content.Res.Resources.System.DisplayMetrics;
            page.Layout(new Rectangle(0, 0, metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density));
        }

        private static void OnPageDisappearing(object sender, EventArgs e)
        {
            lock (Lock)
            {
                var page = (Page)sender;
                if (_application != null && Followed.Contains(page) && !IsInApplication(page))
                {
                    Release(Tree(page));
                }
            }
        }

        private static void OnChildAdded(object sender, ElementEventArgs e)
        {
            lock (Lock)
            {
                if (Followed.Contains((Element)sender))
                {
                    Follow(e.Element);
                }
            }
        }

        private static void OnChildRemoved(object sender, ElementEventArgs e)
        {
            lock (Lock)
            {
                Release(Tree(e.Element));
            }
        }

        /// <summary>Follows the tree from the element down, but for pages that have not appeared (they are followed when they do).</summary>
        private static void Follow(Element top)
        {
            var pending = new Stack<Element>();
            pending.Push(top);
            while (pending.Count > 0)
            {
                Element element = pending.Pop();
                if (element is Page page && !page.HasAppeared)
                {
                    continue;
                }

                if (Followed.Add(element))
                {
                    element.ChildAdded += OnChildAdded;
                    element.ChildRemoved += OnChildRemoved;
                }

                if (element is VisualElement visual && !Renderers.ContainsKey(visual))
                {
                    CreateRenderer(visual);
                }

                foreach (Element child in element.LogicalChildren.Reverse().ToList())
                {
                    pending.Push(child);
                }
            }
        }

        private static void CreateRenderer(VisualElement element)
        {
            Type rendererType = Registrar.GetRendererType(element.GetType());
            if (rendererType == null || _context == null)
            {
                return;
            }

            IVisualElementRenderer renderer;
            try
            {
                ConstructorInfo withContext = rendererType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Context) }, null);
                renderer = (IVisualElementRenderer)(withContext != null ? withContext.Invoke(new object[] { _context }) : Activator.CreateInstance(rendererType, true));
            }
            catch (TargetInvocationException exception)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }

            Renderers[element] = renderer;
            _root?.AddView(renderer.View);
            renderer.SetElement(element);
        }

        private static void Release(IEnumerable<Element> elements)
        {
            foreach (Element element in elements)
            {
                if (!Followed.Remove(element))
                {
                    continue;
                }

                element.ChildAdded -= OnChildAdded;
                element.ChildRemoved -= OnChildRemoved;
                IVisualElementRenderer renderer;
                if (element is VisualElement visual && Renderers.TryGetValue(visual, out renderer))
                {
                    Renderers.Remove(visual);
                    _root?.RemoveView(renderer.View);
                    renderer.Dispose();
                }
            }
        }

        private static List<Element> Tree(Element top)
        {
            var elements = new List<Element>();
            var pending = new Stack<Element>();
            pending.Push(top);
            while (pending.Count > 0)
            {
                Element element = pending.Pop();
                elements.Add(element);
                foreach (Element child in element.LogicalChildren)
                {
                    pending.Push(child);
                }
            }

            return elements;
        }

        /// <summary>True when the element stands in the application's tree: under its main page or one of its modal pages.</summary>
        private static bool IsInApplication(Element element)
        {
            for (Element child = element; child.Parent != null; child = child.Parent)
            {
                Element parent = child.Parent;
                if (parent == _application)
                {
                    return _application.MainPage == child || ModalPages().Contains(child);
                }

                if (!parent.LogicalChildren.Contains(child))
                {
                    return false;
                }
            }

            return false;
        }

        private static List<Page> ModalPages()
        {
            lock (_application.ModalPages)
            {
                return _application.ModalPages.ToList();
            }
        }
    }
}
