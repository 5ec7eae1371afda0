// Stand-in for Xamarin.Forms (Page, ContentPage, NavigationPage, MultiPage, TabbedPage, CarouselPage, ToolbarItem, pending alerts), written from the program's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum PendingAlertKind
    {
        Alert,
        ActionSheet,
        Prompt
    }

    /// <summary>An alert, action sheet or prompt a page shows, waiting for the host (the user) to answer it.</summary>
    public sealed class PendingAlert
    {
        private readonly TaskCompletionSource<string> _answer = new TaskCompletionSource<string>();

        internal PendingAlert(PendingAlertKind kind, string title, string message, string accept, string cancel, string destruction, string[] buttons)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
            Destruction = destruction;
            Buttons = buttons ?? new string[0];
        }

        public PendingAlertKind Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        public string Destruction { get; }
        public string[] Buttons { get; }
        public string InitialText { get; internal set; }
        /// <summary>The text typed into a prompt, once answered.</summary>
        public string Text { get; private set; }

        /// <summary>Every button the user may press, in order shown.</summary>
        public IEnumerable<string> Choices
        {
            get
            {
                foreach (string b in new[] { Destruction }.Concat(Buttons).Concat(new[] { Accept, Cancel }))
                {
                    if (b != null)
                    {
                        yield return b;
                    }
                }
            }
        }

        internal Task<string> Task
        {
            get { return _answer.Task; }
        }

        /// <summary>Answers with the button pressed (null for a back press), and the text typed for a prompt.</summary>
        public void Answer(string choice, string text = null)
        {
            lock (Page.PendingAlertsLock)
            {
                Page.PendingAlertsList.Remove(this);
            }
            Text = text;
            _answer.TrySetResult(choice);
        }

        internal static Task<string> Show(PendingAlert alert)
        {
            lock (Page.PendingAlertsLock)
            {
                Page.PendingAlertsList.Add(alert);
            }
            Page.RaiseAlertShown(alert);
            return alert.Task;
        }
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));

        internal static readonly object PendingAlertsLock = new object();
        internal static readonly List<PendingAlert> PendingAlertsList = new List<PendingAlert>();
        private readonly ObservableCollection<ToolbarItem> _toolbarItems = new ObservableCollection<ToolbarItem>();
        private bool _hasAppeared;

        public Page()
        {
            _toolbarItems.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                {
                    foreach (ToolbarItem item in e.OldItems)
                    {
                        RemoveContextChild(item);
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (ToolbarItem item in e.NewItems)
                    {
                        AddContextChild(item);
                    }
                }
            };
        }

        /// <summary>Raised (on the calling thread) when any page shows an alert, action sheet or prompt.</summary>
        public static event EventHandler<PendingAlert> AlertShown;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        /// <summary>Raised after any page appeared or disappeared (main page set, navigation and modal push and pop, tab change): the platform follows the shown pages.</summary>
        internal static event EventHandler AnyAppearing;
        internal static event EventHandler AnyDisappearing;

        /// <summary>The alerts shown and not answered yet, oldest first.</summary>
        public static IReadOnlyList<PendingAlert> PendingAlerts
        {
            get
            {
                lock (PendingAlertsLock)
                {
                    return PendingAlertsList.ToList();
                }
            }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ImageSource IconImageSource
        {
            get { return (ImageSource)GetValue(IconImageSourceProperty); }
            set { SetValue(IconImageSourceProperty, value); }
        }

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public IList<ToolbarItem> ToolbarItems
        {
            get { return _toolbarItems; }
        }

        /// <summary>True between the page's Appearing and its Disappearing.</summary>
        public bool HasAppeared
        {
            get { return _hasAppeared; }
        }

        /// <summary>
        /// Xamarin.Forms hands the alert to the platform to show, but this stub only adds it to
        /// PendingAlerts and raises AlertShown. The task stays unfinished until something calls
        /// Answer on it. The result is true only when the answer equals accept, so answering with
        /// null or with the cancel text gives false.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var alert = new PendingAlert(PendingAlertKind.Alert, title, message, accept, cancel, null, null);
            return PendingAlert.Show(alert).ContinueWith(t => t.Result != null && t.Result == accept, TaskContinuationOptions.ExecuteSynchronously);
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            // As with the other alerts in this stub, this task completes only when something calls
            // Answer on the alert taken from PendingAlerts; nothing in this stub shows or closes
            // it.
            return PendingAlert.Show(new PendingAlert(PendingAlertKind.Alert, title, message, null, cancel, null, null));
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            // In this stub the action sheet only waits in PendingAlerts until Answer is called.
            // The task then resolves to whatever text was passed to Answer, which may be null.
            return PendingAlert.Show(new PendingAlert(PendingAlertKind.ActionSheet, title, null, null, cancel, destruction, buttons));
        }

        public void SendAppearing()
        {
            if (_hasAppeared)
            {
                return;
            }
            _hasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            AnyAppearing?.Invoke(this, EventArgs.Empty);
            (this as IPageContainer<Page>)?.CurrentPage?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!_hasAppeared)
            {
                return;
            }
            (this as IPageContainer<Page>)?.CurrentPage?.SendDisappearing();
            _hasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
            AnyDisappearing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>What the back key does: true when the page handled it.</summary>
        public bool SendBackButtonPressed()
        {
            return OnBackButtonPressed();
        }

        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform
        {
            return new PlatformElementConfiguration<T, Page>(this);
        }

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        protected virtual bool OnBackButtonPressed()
        {
            return (this as IPageContainer<Page>)?.CurrentPage?.SendBackButtonPressed() ?? false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            LayoutChildren(Padding.Left, Padding.Top, width - Padding.HorizontalThickness, height - Padding.VerticalThickness);
        }

        protected virtual void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (VisualElement child in LogicalChildren.OfType<VisualElement>())
            {
                child.Layout(new Rectangle(x, y, width, height));
            }
        }

        internal static void RaiseAlertShown(PendingAlert alert)
        {
            AlertShown?.Invoke(null, alert);
        }
    }

    public interface IPageContainer<out T> where T : Page
    {
        T CurrentPage { get; }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) =>
            {
                var page = (ContentPage)b;
                page.RemoveLogicalChild((View)o);
                page.AddLogicalChild((View)n);
                if (page.Width >= 0 && page.Height >= 0)
                {
                    // A page that has its size lays out its new content.
                    page.OnSizeAllocated(page.Width, page.Height);
                }
            });

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
    }

    /// <summary>A page holding a stack of pages; the top one is shown.</summary>
    public class NavigationPage : Page, IPageContainer<Page>
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(Page), true);
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);

        private readonly List<Page> _stack = new List<Page>();

        public NavigationPage()
        {
        }

        public NavigationPage(Page root)
        {
            PushPage(root);
        }

        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;

        public Page CurrentPage
        {
            get { return _stack.Count > 0 ? _stack[_stack.Count - 1] : null; }
        }

        public Page RootPage
        {
            get { return _stack.Count > 0 ? _stack[0] : null; }
        }

        public Color BarBackgroundColor
        {
            get { return (Color)GetValue(BarBackgroundColorProperty); }
            set { SetValue(BarBackgroundColorProperty, value); }
        }

        internal IReadOnlyList<Page> Stack
        {
            get { return _stack; }
        }

        public static bool GetHasNavigationBar(BindableObject page)
        {
            return (bool)page.GetValue(HasNavigationBarProperty);
        }

        public static void SetHasNavigationBar(BindableObject page, bool value)
        {
            page.SetValue(HasNavigationBarProperty, value);
        }

        public Task PushAsync(Page page)
        {
            return PushAsync(page, true);
        }

        /// <summary>
        /// The animated flag is ignored, and the returned task has already completed. In
        /// Xamarin.Forms, the push is animated when asked and the task completes when the
        /// navigation finishes.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            if (_stack.Contains(page))
            {
                throw new InvalidOperationException("The page is already on the navigation stack.");
            }
            Page previous = CurrentPage;
            PushPage(page);
            if (HasAppeared)
            {
                previous?.SendDisappearing();
                page.SendAppearing();
            }
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            return PopAsync(true);
        }

        /// <summary>
        /// The animated flag is ignored, and the returned task has already completed, unlike
        /// Xamarin.Forms, where the pop can be animated.
        /// </summary>
        public Task<Page> PopAsync(bool animated)
        {
            if (_stack.Count <= 1)
            {
                return Task.FromResult<Page>(null);
            }
            Page popped = CurrentPage;
            _stack.RemoveAt(_stack.Count - 1);
            if (HasAppeared)
            {
                popped.SendDisappearing();
                CurrentPage.SendAppearing();
            }
            RemoveLogicalChild(popped);
            Popped?.Invoke(this, new NavigationEventArgs(popped));
            return Task.FromResult(popped);
        }

        public Task PopToRootAsync()
        {
            return PopToRootAsync(true);
        }

        /// <summary>
        /// The animated flag is ignored, and no event is raised. Xamarin.Forms raises PoppedToRoot
        /// after popping to the root.
        /// </summary>
        public Task PopToRootAsync(bool animated)
        {
            if (_stack.Count <= 1)
            {
                return Task.CompletedTask;
            }
            Page top = CurrentPage;
            if (HasAppeared)
            {
                top.SendDisappearing();
            }
            while (_stack.Count > 1)
            {
                Page p = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
                RemoveLogicalChild(p);
            }
            if (HasAppeared)
            {
                RootPage.SendAppearing();
            }
            return Task.CompletedTask;
        }

        internal void InsertPageBefore(Page page, Page before)
        {
            int index = _stack.IndexOf(before);
            if (index < 0)
            {
                throw new ArgumentException("The page is not on the navigation stack.", nameof(before));
            }
            _stack.Insert(index, page);
            AddLogicalChild(page);
        }

        internal void RemovePage(Page page)
        {
            if (page == CurrentPage)
            {
                PopAsync();
                return;
            }
            if (_stack.Remove(page))
            {
                RemoveLogicalChild(page);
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
            return false;
        }

        private void PushPage(Page page)
        {
            _stack.Add(page);
            AddLogicalChild(page);
        }
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page)
        {
            Page = page;
        }

        public Page Page { get; }
    }

    /// <summary>A page of child pages, one current.</summary>
    public abstract class MultiPage<T> : Page, IPageContainer<T> where T : Page
    {
        private readonly ElementCollection<T> _children;
        private T _currentPage;

        protected MultiPage()
        {
            _children = new ElementCollection<T>(this);
            _children.CollectionChanged += (s, e) =>
            {
                if (CurrentPage == null || !_children.Contains(CurrentPage))
                {
                    CurrentPage = _children.FirstOrDefault();
                }
            };
        }

        public event EventHandler CurrentPageChanged;

        public IList<T> Children
        {
            get { return _children; }
        }

        public T CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage == value)
                {
                    return;
                }
                T old = _currentPage;
                OnPropertyChanging(nameof(CurrentPage));
                _currentPage = value;
                if (HasAppeared)
                {
                    old?.SendDisappearing();
                    value?.SendAppearing();
                }
                OnPropertyChanged(nameof(CurrentPage));
                OnCurrentPageChanged();
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCurrentPageChanged()
        {
        }
    }

    public class TabbedPage : MultiPage<Page>
    {
    }

    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuItem), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MenuItem), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(MenuItem), null);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(MenuItem), true);

        public event EventHandler Clicked;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public ImageSource IconImageSource
        {
            get { return (ImageSource)GetValue(IconImageSourceProperty); }
            set { SetValue(IconImageSourceProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>What a tap on the item does: Clicked, then the command if it can execute.</summary>
        public void Activate()
        {
            if (!IsEnabled)
            {
                return;
            }
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }

    public class ToolbarItem : MenuItem
    {
        public ToolbarItem()
        {
        }

        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
    }
}
