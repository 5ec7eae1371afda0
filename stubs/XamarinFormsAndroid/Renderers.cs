// Stand-in for Xamarin.Forms.Platform.Android (renderer base classes, the renderers the program derives from, ToAndroid), written from the program's callers.
// A renderer is an Android view group that gets its element through SetElement (OnElementChanged) and the element's property
// changes (OnElementPropertyChanged); a ViewRenderer holds its native view in Control. Nothing is laid out or drawn.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Widget;
using AColor = Android.Graphics.Color;
using AListView = Android.Widget.ListView;
using ASwitch = Android.Widget.Switch;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using AWebView = Android.Webkit.WebView;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element
        {
            get { return Element; }
        }

        AView IVisualElementRenderer.View
        {
            get { return this; }
        }

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            SetElement((TElement)element);
        }

        /// <summary>Takes the element: OnElementChanged, then its property changes go to OnElementPropertyChanged.</summary>
        public void SetElement(TElement element)
        {
            TElement oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }

            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
            }

            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
            }

            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : Xamarin.Forms.View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>The native view that shows the element.</summary>
        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl()
        {
            return default(TNativeView);
        }

        protected void SetNativeControl(TNativeView control)
        {
            if (ReferenceEquals(Control, control))
            {
                return;
            }

            if (Control != null)
            {
                RemoveView(Control);
            }

            Control = control;
            if (control != null)
            {
                control.Parent?.RemoveView(control);
                AddView(control);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                RemoveView(Control);
                Control.Dispose();
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>A list: an Android list whose adapter (a CellAdapter wrapped in a HeaderViewListAdapter) gives the element's rows.</summary>
    public class ListViewRenderer : ViewRenderer<Xamarin.Forms.ListView, AListView>
    {
        private ListViewAdapter _adapter;

        public ListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);
            if (_adapter != null)
            {
                _adapter.Dispose();
                _adapter = null;
            }

            if (e.NewElement == null)
            {
                return;
            }

            if (Control == null)
            {
                SetNativeControl(new AListView(Context));
            }

            _adapter = new ListViewAdapter(Context, e.NewElement);
            Control.Adapter = new HeaderViewListAdapter(null, null, _adapter);
            Control.OnItemClickListener = _adapter;
            Control.OnItemLongClickListener = _adapter;
        }
    }

    /// <summary>A picker: a text field that shows the selected item.</summary>
    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }

        protected override EditText CreateNativeControl()
        {
            // The field is clickable, but nothing in this stub handles a tap, so no dialog opens
            // to choose an item; in Xamarin.Forms, tapping the picker's field opens a dialog to
            // pick from.
            return new EditText(Context) { Focusable = false, Clickable = true };
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(CreateNativeControl());
                }

                UpdateText();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Picker.SelectedIndexProperty.PropertyName || e.PropertyName == Picker.TitleProperty.PropertyName)
            {
                UpdateText();
            }
        }

        private void UpdateText()
        {
            if (Control == null || Element == null)
            {
                return;
            }

            int index = Element.SelectedIndex;
            Control.Text = index >= 0 && index < Element.Items.Count ? Element.Items[index] : null;
        }
    }

    /// <summary>A switch: an Android switch checked as the element is toggled, both ways.</summary>
    public class SwitchRenderer : ViewRenderer<Switch, ASwitch>
    {
        public SwitchRenderer(Context context) : base(context)
        {
        }

        protected override ASwitch CreateNativeControl()
        {
            return new ASwitch(Context);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Switch> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
            {
                return;
            }

            if (Control == null)
            {
                ASwitch control = CreateNativeControl();
                control.CheckedChange += OnCheckedChange;
                SetNativeControl(control);
            }

            Control.Checked = e.NewElement.IsToggled;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Switch.IsToggledProperty.PropertyName && Control != null)
            {
                Control.Checked = Element.IsToggled;
            }
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (Element != null && Element.IsToggled != e.IsChecked)
            {
                Element.SetValueFromRenderer(Switch.IsToggledProperty, e.IsChecked);
            }
        }
    }

    /// <summary>A web view: an Android web view that loads the element's url.</summary>
    public class WebViewRenderer : ViewRenderer<WebView, AWebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
            {
                return;
            }

            if (Control == null)
            {
                SetNativeControl(new AWebView(Context));
            }

            Load();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
            {
                Load();
            }
        }

        private void Load()
        {
            // Only a url source is loaded in this stub, and any other WebViewSource, such as an
            // HtmlWebViewSource, is ignored; the Xamarin.Forms web view renderer also loads html
            // sources.
            if (Control != null && Element?.Source is UrlWebViewSource source && source.Url != null)
            {
                Control.LoadUrl(source.Url);
            }
        }
    }

    public static class ColorExtensions
    {
        /// <summary>The Android colour of a Forms colour (the default colour is transparent).</summary>
        public static AColor ToAndroid(this Color self)
        {
            if (self.IsDefault)
            {
                return AColor.Transparent;
            }

            return AColor.Argb((int)Math.Round(self.A * 255), (int)Math.Round(self.R * 255), (int)Math.Round(self.G * 255), (int)Math.Round(self.B * 255));
        }
    }
}
