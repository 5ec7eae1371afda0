// Stand-in for Xamarin.Forms (Element, NavigableElement, VisualElement, View, Behavior, ResourceDictionary), written from the program's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    /// <summary>A node of the element tree: a parent, logical children, and the binding context handed down to them.</summary>
    public abstract class Element : BindableObject, IElementController
    {
        public static readonly BindableProperty ClassIdProperty = BindableProperty.Create(nameof(ClassId), typeof(string), typeof(Element), null);

        private readonly List<Element> _logicalChildren = new List<Element>();
        private readonly List<Element> _contextChildren = new List<Element>();
        private Element _parent;
        private Dictionary<string, object> _nameScope;

        public event EventHandler<ElementEventArgs> ChildAdded;
        public event EventHandler<ElementEventArgs> ChildRemoved;

        public string ClassId
        {
            get { return (string)GetValue(ClassIdProperty); }
            set { SetValue(ClassIdProperty, value); }
        }

        public string StyleId { get; set; }

        public Element Parent
        {
            get { return _parent; }
            set
            {
                if (_parent == value)
                {
                    return;
                }
                OnPropertyChanging(nameof(Parent));
                _parent = value;
                if (value != null)
                {
                    SetInheritedBindingContext(this, value.BindingContext);
                }
                OnParentSet();
                OnPropertyChanged(nameof(Parent));
            }
        }

        /// <summary>The children in the tree, in order (layout children, content, cells, pages).</summary>
        public IReadOnlyList<Element> LogicalChildren
        {
            get { return _logicalChildren; }
        }

        public void SetValueFromRenderer(BindableProperty property, object value)
        {
            SetValueKeepingBindings(property, value);
        }

        internal object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                object found;
                if (e._nameScope != null && e._nameScope.TryGetValue(name, out found))
                {
                    return found;
                }
            }
            return null;
        }

        internal void RegisterName(string name, object item)
        {
            if (_nameScope == null)
            {
                _nameScope = new Dictionary<string, object>();
            }
            // A name registered twice here replaces the earlier item; in Xamarin.Forms the name
            // scope throws an ArgumentException for a name that is already registered.
            _nameScope[name] = item;
        }

        protected internal void AddLogicalChild(Element child)
        {
            if (child == null || _logicalChildren.Contains(child))
            {
                return;
            }
            _logicalChildren.Add(child);
            child.Parent = this;
            OnChildAdded(child);
        }

        protected internal void InsertLogicalChild(int index, Element child)
        {
            _logicalChildren.Insert(Math.Min(index, _logicalChildren.Count), child);
            child.Parent = this;
            OnChildAdded(child);
        }

        protected internal void RemoveLogicalChild(Element child)
        {
            if (child == null || !_logicalChildren.Remove(child))
            {
                return;
            }
            if (child.Parent == this)
            {
                child.Parent = null;
            }
            OnChildRemoved(child);
        }

        /// <summary>Attaches an element that takes this one's binding context without being a visual child (gestures, toolbar items).</summary>
        internal void AddContextChild(Element child)
        {
            if (!_contextChildren.Contains(child))
            {
                _contextChildren.Add(child);
            }
            child.Parent = this;
        }

        internal void RemoveContextChild(Element child)
        {
            _contextChildren.Remove(child);
            if (child.Parent == this)
            {
                child.Parent = null;
            }
        }

        internal override void PropagateBindingContext(object context)
        {
            foreach (Element child in _logicalChildren.ToList())
            {
                SetInheritedBindingContext(child, context);
            }
            foreach (Element child in _contextChildren.ToList())
            {
                SetInheritedBindingContext(child, context);
            }
        }

        protected virtual void OnChildAdded(Element child)
        {
            ChildAdded?.Invoke(this, new ElementEventArgs(child));
        }

        protected virtual void OnChildRemoved(Element child)
        {
            ChildRemoved?.Invoke(this, new ElementEventArgs(child));
        }

        protected virtual void OnParentSet()
        {
        }
    }

    public class ElementEventArgs : EventArgs
    {
        public ElementEventArgs(Element element)
        {
            Element = element;
        }

        public Element Element { get; }
    }

    public abstract class NavigableElement : Element
    {
        private INavigation _navigation;

        /// <summary>The navigation of the page stack this element stands in.</summary>
        public INavigation Navigation
        {
            get { return _navigation ?? (_navigation = new NavigationProxy(this)); }
        }
    }

    /// <summary>An element with a size, a place and a look. Sizes are stored; a renderer or host lays them out.</summary>
    public interface IVisualElementController : IElementController
    {
        void NativeSizeChanged();
    }

    public class VisualElement : NavigableElement, IAnimatable, IVisualElementController
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(VisualElement), false,
            propertyChanged: (b, o, n) => ((VisualElement)b).OnIsFocusedChanged((bool)n));
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1.0,
            coerceValue: (b, v) => Math.Min(1.0, Math.Max(0.0, (double)v)));
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0.0);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1.0);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0.0);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0.0);
        public static readonly BindableProperty AnchorYProperty = BindableProperty.Create(nameof(AnchorY), typeof(double), typeof(VisualElement), 0.5);
        public static readonly BindableProperty XProperty = BindableProperty.Create(nameof(X), typeof(double), typeof(VisualElement), 0.0);
        public static readonly BindableProperty YProperty = BindableProperty.Create(nameof(Y), typeof(double), typeof(VisualElement), 0.0);
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(double), typeof(VisualElement), -1.0);

        private readonly ObservableCollection<Behavior> _behaviors = new ObservableCollection<Behavior>();
        private ResourceDictionary _resources;

        public VisualElement()
        {
            _behaviors.CollectionChanged += OnBehaviorsChanged;
        }

        public event EventHandler SizeChanged;
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler MeasureInvalidated;

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public bool IsFocused
        {
            get { return (bool)GetValue(IsFocusedProperty); }
        }

        public bool InputTransparent
        {
            get { return (bool)GetValue(InputTransparentProperty); }
            set { SetValue(InputTransparentProperty, value); }
        }

        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public double WidthRequest
        {
            get { return (double)GetValue(WidthRequestProperty); }
            set { SetValue(WidthRequestProperty, value); }
        }

        public double HeightRequest
        {
            get { return (double)GetValue(HeightRequestProperty); }
            set { SetValue(HeightRequestProperty, value); }
        }

        public double MinimumWidthRequest
        {
            get { return (double)GetValue(MinimumWidthRequestProperty); }
            set { SetValue(MinimumWidthRequestProperty, value); }
        }

        public double MinimumHeightRequest
        {
            get { return (double)GetValue(MinimumHeightRequestProperty); }
            set { SetValue(MinimumHeightRequestProperty, value); }
        }

        public double Rotation
        {
            get { return (double)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public double TranslationX
        {
            get { return (double)GetValue(TranslationXProperty); }
            set { SetValue(TranslationXProperty, value); }
        }

        public double TranslationY
        {
            get { return (double)GetValue(TranslationYProperty); }
            set { SetValue(TranslationYProperty, value); }
        }

        public double AnchorY
        {
            get { return (double)GetValue(AnchorYProperty); }
            set { SetValue(AnchorYProperty, value); }
        }

        public double X
        {
            get { return (double)GetValue(XProperty); }
        }

        public double Y
        {
            get { return (double)GetValue(YProperty); }
        }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
        }

        public Rectangle Bounds
        {
            get { return new Rectangle(X, Y, Width, Height); }
        }

        public IList<Behavior> Behaviors
        {
            get { return _behaviors; }
        }

        /// <summary>The element's resources (XAML "Resources"); not public, so that the program's own Resources classes keep their simple name.</summary>
        internal ResourceDictionary LocalResources
        {
            get { return _resources ?? (_resources = new ResourceDictionary()); }
            set { _resources = value; }
        }

        internal bool HasResources
        {
            get { return _resources != null; }
        }

        void IVisualElementController.NativeSizeChanged()
        {
            InvalidateMeasure();
        }

        /// <summary>
        /// BatchBegin and BatchCommit do nothing in this stub; in Xamarin.Forms they count nested
        /// batches of property changes, and BatchCommit raises BatchCommitted when the count drops
        /// back to zero.
        /// </summary>
        public void BatchBegin()
        {
        }

        public void BatchCommit()
        {
        }

        /// <summary>Places the element: stores its bounds and tells it its new size.</summary>
        public void Layout(Rectangle bounds)
        {
            bool sizeChanged = bounds.Width != Width || bounds.Height != Height;
            SetValueKeepingBindings(XProperty, bounds.X);
            SetValueKeepingBindings(YProperty, bounds.Y);
            SetValueKeepingBindings(WidthProperty, bounds.Width);
            SetValueKeepingBindings(HeightProperty, bounds.Height);
            if (sizeChanged)
            {
                OnSizeAllocated(bounds.Width, bounds.Height);
                SizeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The flags argument is ignored in this stub, so IncludeMargins adds no margin to the
        /// result; Xamarin.Forms adds the view's Margin to the measured size when that flag is set.
        /// </summary>
        public SizeRequest Measure(double widthConstraint, double heightConstraint, MeasureFlags flags = MeasureFlags.None)
        {
            return OnMeasure(widthConstraint, heightConstraint);
        }

        /// <summary>
        /// This stub sets IsFocused directly and always returns true; in Xamarin.Forms, Focus
        /// raises a focus request for the platform renderer and returns false when nothing handles
        /// it.
        /// </summary>
        public bool Focus()
        {
            SetValueKeepingBindings(IsFocusedProperty, true);
            return true;
        }

        public void Unfocus()
        {
            SetValueKeepingBindings(IsFocusedProperty, false);
        }

        /// <summary>
        /// In Xamarin.Forms the base OnMeasure asks the platform for the element's native size;
        /// this stub answers from the size requests instead, falling back to the current size
        /// floored at zero, so an element never laid out with no requests (Width -1, WidthRequest
        /// -1) measures as 0 by 0.
        /// </summary>
        protected virtual SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            double w = WidthRequest >= 0 ? WidthRequest : Math.Max(0, Width);
            double h = HeightRequest >= 0 ? HeightRequest : Math.Max(0, Height);
            return new SizeRequest(new Size(w, h), new Size(Math.Max(0, MinimumWidthRequest), Math.Max(0, MinimumHeightRequest)));
        }

        protected virtual void OnSizeAllocated(double width, double height)
        {
        }

        protected virtual void InvalidateMeasure()
        {
            MeasureInvalidated?.Invoke(this, EventArgs.Empty);
        }

        private void OnIsFocusedChanged(bool focused)
        {
            if (focused)
            {
                Focused?.Invoke(this, new FocusEventArgs(this, true));
            }
            else
            {
                Unfocused?.Invoke(this, new FocusEventArgs(this, false));
            }
        }

        private void OnBehaviorsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Behavior b in e.OldItems)
                {
                    b.DetachFrom(this);
                }
            }
            if (e.NewItems != null)
            {
                foreach (Behavior b in e.NewItems)
                {
                    b.AttachTo(this);
                }
            }
        }
    }

    [Flags]
    public enum MeasureFlags
    {
        None = 0,
        IncludeMargins = 1
    }

    /// <summary>A visual element that a layout places: alignment, margin and gesture recognizers.</summary>
    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));

        private readonly ObservableCollection<IGestureRecognizer> _gestureRecognizers = new ObservableCollection<IGestureRecognizer>();

        public View()
        {
            _gestureRecognizers.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                {
                    foreach (Element g in e.OldItems.OfType<Element>())
                    {
                        RemoveContextChild(g);
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (Element g in e.NewItems.OfType<Element>())
                    {
                        AddContextChild(g);
                    }
                }
            };
        }

        public LayoutOptions HorizontalOptions
        {
            get { return (LayoutOptions)GetValue(HorizontalOptionsProperty); }
            set { SetValue(HorizontalOptionsProperty, value); }
        }

        public LayoutOptions VerticalOptions
        {
            get { return (LayoutOptions)GetValue(VerticalOptionsProperty); }
            set { SetValue(VerticalOptionsProperty, value); }
        }

        public Thickness Margin
        {
            get { return (Thickness)GetValue(MarginProperty); }
            set { SetValue(MarginProperty, value); }
        }

        public IList<IGestureRecognizer> GestureRecognizers
        {
            get { return _gestureRecognizers; }
        }
    }

    public abstract class Behavior : BindableObject
    {
        protected Behavior(Type associatedType)
        {
            AssociatedType = associatedType;
        }

        protected Type AssociatedType { get; }

        internal void AttachTo(BindableObject bindable)
        {
            OnAttachedTo(bindable);
        }

        internal void DetachFrom(BindableObject bindable)
        {
            OnDetachingFrom(bindable);
        }

        protected virtual void OnAttachedTo(BindableObject bindable)
        {
        }

        protected virtual void OnDetachingFrom(BindableObject bindable)
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            OnAttachedTo((T)bindable);
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            OnDetachingFrom((T)bindable);
            base.OnDetachingFrom(bindable);
        }

        protected virtual void OnAttachedTo(T bindable)
        {
        }

        protected virtual void OnDetachingFrom(T bindable)
        {
        }
    }

    /// <summary>Named resources; a lookup climbs the element tree, then the application.</summary>
    public class ResourceDictionary : Dictionary<string, object>
    {
        internal static bool TryFind(Element element, string key, out object value)
        {
            for (Element e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement v && v.HasResources && v.LocalResources.TryGetValue(key, out value))
                {
                    return true;
                }
                if (e is Application app && app.LocalResources.TryGetValue(key, out value))
                {
                    return true;
                }
            }
            value = null;
            return Application.Current != null && Application.Current.LocalResources.TryGetValue(key, out value);
        }
    }
}
