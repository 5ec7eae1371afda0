/*
 * Places a main content area and an info content area side by side when the view is wider than
 * tall, and stacks them otherwise. Both areas are ContentViews whose content is replaced through
 * the MainContent and InfoContent bindable properties. The change callbacks route each new value
 * to its container and then await SetVisible on the new view. ContentPadding applies one padding
 * to both containers.
 */
using System;
using System.Threading.Tasks;
using System.Diagnostics;

using Xamarin.Forms;

using Ralsanex.Mvvm;

namespace FipMobile.UiNew.Pages
{
    class SpaView : StackLayout
    {
        /// <summary>
        /// One-way bindable properties; their propertyChanged callbacks, not the getters, update
        /// the containers.
        /// </summary>
        public static BindableProperty MainContentProperty = BindableProperty.Create(nameof(MainContent), typeof(View), typeof(SpaView), defaultValue: null,
            BindingMode.OneWay, propertyChanged: ChangeMainContent);
        public static BindableProperty InfoContentProperty = BindableProperty.Create(nameof(InfoContent), typeof(View), typeof(SpaView), defaultValue: null,
            BindingMode.OneWay, propertyChanged: ChangeInfoContent);
        private readonly ContentView _mainContent;
        private readonly ContentView _infoContent;
        /// <summary>
        /// Five units on every side until ContentPadding is set.
        /// </summary>
        static readonly Thickness DefaultPadding = new Thickness(5);

        public Thickness ContentPadding
        {
            // Reads the main container only; the setter keeps both containers equal.
            get { return _mainContent.Padding; }
            set 
            { 
                _mainContent.Padding = value; 
                _infoContent.Padding = value;
            }
        }

        public SpaView()
        {

            _mainContent = new ContentView() { Padding = DefaultPadding, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            // Only the info area clips its content to its bounds.
            _infoContent = new ContentView() { Padding = DefaultPadding, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, IsClippedToBounds = true };
            Children.Add(_mainContent);
            Children.Add(_infoContent);

            AbsoluteLayout.SetLayoutFlags(_mainContent, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutFlags(_infoContent, AbsoluteLayoutFlags.PositionProportional);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // A layout exception is asserted in debug builds and logged rather than rethrown, so
            // the orientation below is still updated.
            try
            {
                base.OnSizeAllocated(width, height);
            }
            catch(Exception exception)
            {
                Debug.Assert(false, "This is not a bug, if you have just updated mono please read:" + Environment.NewLine +
                                    "[STYLE ISSUE] http://bugzilla.xamarin.com/show_bug.cgi?id=54440 " + Environment.NewLine +
                                    "It can be fixed safely by Updating to Xamarin.Forms 2.3 and Xamarin.Forms.GridExtensions 1.1 " + Environment.NewLine +
                                    Environment.NewLine +
                                    Environment.NewLine +
                                    "This error means that the layout ContentView of a StackLayout was not resized a problem occurred." + Environment.NewLine +
                                    " This can be due tu a mono update, please read the following bug to fix it :" + Environment.NewLine +
                                    " http://bugzilla.xamarin.com/show_bug.cgi?id=54440");

                Log.LogException(this, exception);
            }
            // Example: 800x480 gives Horizontal and 480x800 gives Vertical; equal sides also give
            // Vertical.
            Orientation = width > height ? StackOrientation.Horizontal : StackOrientation.Vertical;
        }

        public View MainContent
        {
            get { return (View)base.GetValue(MainContentProperty); }
            set { base.SetValue(MainContentProperty, value); }
        }

        public View InfoContent
        {
            get { return (View)base.GetValue(InfoContentProperty); }
            set { base.SetValue(InfoContentProperty, value); }
        }

        /// <summary>
        /// Must be async void because property-changed callbacks return void; the property setter
        /// returns before SwitchContent's await completes.
        /// </summary>
        private static async void ChangeMainContent(BindableObject bindable, object oldvalue, object newvalue)
        {
            var spaView = bindable as SpaView;
            if (spaView == null) return;
            await SwitchContent(spaView._mainContent, newvalue);
        }

        private static async void ChangeInfoContent(BindableObject bindable, object oldvalue, object newvalue)
        {
            var spaView = bindable as SpaView;
            if (spaView == null) return;
            await SwitchContent(spaView._infoContent, newvalue);
        }

        private static async Task SwitchContent(ContentView container, object newvalue)
        {
            // Setting the same view again does nothing, and a null or non-View value is ignored,
            // so the previous content stays rather than being cleared.
            if (container.Content == newvalue) return;
            var newView = newvalue as View;
            if (newView == null) return;
            container.Content = newView;
            await newView.SetVisible();
        }
    }
}
