// Stand-in for Xamarin.Forms (INavigation and the navigation of pages and modal pages), written from the program's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }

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

    /// <summary>The navigation an element sees: the page stack of the navigation page it stands in, and the application's modal stack.</summary>
    internal sealed class NavigationProxy : INavigation
    {
        private static readonly List<Page> FallbackModalStack = new List<Page>();
        private readonly Element _owner;

        public NavigationProxy(Element owner)
        {
            _owner = owner;
        }

        public IReadOnlyList<Page> NavigationStack
        {
            get
            {
                NavigationPage navigationPage = FindNavigationPage();
                if (navigationPage != null)
                {
                    return navigationPage.Stack.ToList();
                }
                Page page = FindPage();
                return page == null ? new List<Page>() : new List<Page> { page };
            }
        }

        public IReadOnlyList<Page> ModalStack
        {
            get
            {
                lock (Modals)
                {
                    return Modals.ToList();
                }
            }
        }

        internal static List<Page> Modals
        {
            get { return Application.Current?.ModalPages ?? FallbackModalStack; }
        }

        public void InsertPageBefore(Page page, Page before)
        {
            RequireNavigationPage().InsertPageBefore(page, before);
        }

        public Task<Page> PopAsync()
        {
            return RequireNavigationPage().PopAsync(true);
        }

        public Task<Page> PopAsync(bool animated)
        {
            return RequireNavigationPage().PopAsync(animated);
        }

        public Task PopToRootAsync()
        {
            return RequireNavigationPage().PopToRootAsync(true);
        }

        public Task PopToRootAsync(bool animated)
        {
            return RequireNavigationPage().PopToRootAsync(animated);
        }

        public Task PushAsync(Page page)
        {
            return RequireNavigationPage().PushAsync(page, true);
        }

        public Task PushAsync(Page page, bool animated)
        {
            return RequireNavigationPage().PushAsync(page, animated);
        }

        public void RemovePage(Page page)
        {
            RequireNavigationPage().RemovePage(page);
        }

        public Task PushModalAsync(Page page)
        {
            return PushModalAsync(page, true);
        }

        /// <summary>
        /// The animated argument is ignored, and the returned task is already complete. In
        /// Xamarin.Forms the platform may animate the transition, and the task completes when it
        /// ends.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            Page hidden = Application.Current?.VisibleRoot;
            lock (Modals)
            {
                if (Modals.Contains(page))
                {
                    throw new InvalidOperationException("The page is already on the modal stack.");
                }
                Modals.Add(page);
            }
            page.Parent = Application.Current;
            hidden?.SendDisappearing();
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            return PopModalAsync(true);
        }

        public Task<Page> PopModalAsync(bool animated)
        {
            Page top;
            lock (Modals)
            {
                top = Modals.LastOrDefault();
            }
            if (top == null)
            {
                return Task.FromResult<Page>(null);
            }
            lock (Modals)
            {
                Modals.Remove(top);
            }
            top.SendDisappearing();
            if (top.Parent == Application.Current)
            {
                top.Parent = null;
            }
            Application.Current?.VisibleRoot?.SendAppearing();
            return Task.FromResult(top);
        }

        private Page FindPage()
        {
            for (Element e = _owner; e != null; e = e.Parent)
            {
                if (e is Page page)
                {
                    return page;
                }
            }
            return null;
        }

        private NavigationPage FindNavigationPage()
        {
            for (Element e = _owner; e != null; e = e.Parent)
            {
                if (e is NavigationPage navigationPage)
                {
                    return navigationPage;
                }
            }
            return null;
        }

        private NavigationPage RequireNavigationPage()
        {
            NavigationPage navigationPage = FindNavigationPage();
            if (navigationPage == null)
            {
                throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            }
            return navigationPage;
        }
    }
}
