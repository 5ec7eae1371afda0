// Stand-in for Xamarin.Forms (Layout, StackLayout, Grid, AbsoluteLayout, RelativeLayout, ContentView, ScrollView, Frame), written from the program's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>The children of a layout: adding or removing one makes it a logical child of the owner.</summary>
    public class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        private readonly Element _owner;

        public ElementCollection(Element owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _owner.InsertLogicalChild(index, item);
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            _owner.RemoveLogicalChild(item);
        }

        protected override void SetItem(int index, T item)
        {
            T old = this[index];
            base.SetItem(index, item);
            _owner.RemoveLogicalChild(old);
            _owner.InsertLogicalChild(index, item);
        }

        protected override void ClearItems()
        {
            var old = new List<T>(this);
            base.ClearItems();
            foreach (T item in old)
            {
                _owner.RemoveLogicalChild(item);
            }
        }
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool), typeof(Layout), false);

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public bool IsClippedToBounds
        {
            get { return (bool)GetValue(IsClippedToBoundsProperty); }
            set { SetValue(IsClippedToBoundsProperty, value); }
        }

        public void ForceLayout()
        {
            OnSizeAllocated(Width, Height);
        }

        protected virtual void InvalidateLayout()
        {
            InvalidateMeasure();
        }

        /// <summary>
        /// Empty here, so StackLayout, Grid and AbsoluteLayout, which do not override it, never
        /// place their children. In Xamarin.Forms this method is abstract, and each of those
        /// layouts arranges its children when it is laid out.
        /// </summary>
        protected virtual void LayoutChildren(double x, double y, double width, double height)
        {
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            LayoutChildren(Padding.Left, Padding.Top, Math.Max(0, width - Padding.HorizontalThickness), Math.Max(0, height - Padding.VerticalThickness));
        }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        private readonly ElementCollection<T> _children;

        protected Layout()
        {
            _children = new ElementCollection<T>(this);
        }

        public IList<T> Children
        {
            get { return _children; }
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            OnAdded(child as T);
            InvalidateLayout();
        }

        protected override void OnChildRemoved(Element child)
        {
            base.OnChildRemoved(child);
            OnRemoved(child as T);
            InvalidateLayout();
        }

        protected virtual void OnAdded(T view)
        {
        }

        protected virtual void OnRemoved(T view)
        {
        }
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6.0);

        public StackOrientation Orientation
        {
            get { return (StackOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }
    }

    public class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);

        public ColumnDefinition()
        {
        }

        public ColumnDefinition(GridLength width)
        {
            Width = width;
        }

        public GridLength Width
        {
            get { return (GridLength)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
    }

    public class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star);

        public RowDefinition()
        {
        }

        public RowDefinition(GridLength height)
        {
            Height = height;
        }

        public GridLength Height
        {
            get { return (GridLength)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
    }

    public class DefinitionCollection<T> : ObservableCollection<T> where T : BindableObject
    {
    }

    public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition>
    {
    }

    public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition>
    {
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0,
            validateValue: (b, v) => (int)v >= 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0,
            validateValue: (b, v) => (int)v >= 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1,
            validateValue: (b, v) => (int)v >= 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1,
            validateValue: (b, v) => (int)v >= 1);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6.0);

        public Grid()
        {
            Children = new GridChildren(this, base.Children);
        }

        public new IGridList<View> Children { get; }
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();

        public double ColumnSpacing
        {
            get { return (double)GetValue(ColumnSpacingProperty); }
            set { SetValue(ColumnSpacingProperty, value); }
        }

        public static int GetRow(BindableObject bindable)
        {
            return (int)bindable.GetValue(RowProperty);
        }

        public static void SetRow(BindableObject bindable, int value)
        {
            bindable.SetValue(RowProperty, value);
        }

        public static int GetColumn(BindableObject bindable)
        {
            return (int)bindable.GetValue(ColumnProperty);
        }

        public static void SetColumn(BindableObject bindable, int value)
        {
            bindable.SetValue(ColumnProperty, value);
        }

        public static int GetRowSpan(BindableObject bindable)
        {
            return (int)bindable.GetValue(RowSpanProperty);
        }

        public static void SetRowSpan(BindableObject bindable, int value)
        {
            bindable.SetValue(RowSpanProperty, value);
        }

        public static int GetColumnSpan(BindableObject bindable)
        {
            return (int)bindable.GetValue(ColumnSpanProperty);
        }

        public static void SetColumnSpan(BindableObject bindable, int value)
        {
            bindable.SetValue(ColumnSpanProperty, value);
        }

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);

            void Add(View view, int left, int right, int top, int bottom);
        }

        private sealed class GridChildren : Collection<View>, IGridList<View>
        {
            private readonly Grid _grid;

            public GridChildren(Grid grid, IList<View> inner) : base(inner)
            {
                _grid = grid;
            }

            public void Add(View view, int left, int top)
            {
                Add(view, left, left + 1, top, top + 1);
            }

            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetColumn(view, left);
                SetRow(view, top);
                // Here a right not above left, or a bottom not above top, gives a span of 1.
                // Xamarin.Forms throws ArgumentOutOfRangeException for such arguments instead.
                SetColumnSpan(view, Math.Max(1, right - left));
                SetRowSpan(view, Math.Max(1, bottom - top));
                Add(view);
            }
        }
    }

    public class AbsoluteLayout : Layout<View>
    {
        public const double AutoSize = -1;

        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout),
            new Rectangle(0, 0, AutoSize, AutoSize));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout),
            AbsoluteLayoutFlags.None);

        public AbsoluteLayout()
        {
            Children = new AbsoluteChildren(base.Children);
        }

        public new IAbsoluteList<View> Children { get; }

        public static Rectangle GetLayoutBounds(BindableObject bindable)
        {
            return (Rectangle)bindable.GetValue(LayoutBoundsProperty);
        }

        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds)
        {
            bindable.SetValue(LayoutBoundsProperty, bounds);
        }

        public static AbsoluteLayoutFlags GetLayoutFlags(BindableObject bindable)
        {
            return (AbsoluteLayoutFlags)bindable.GetValue(LayoutFlagsProperty);
        }

        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags)
        {
            bindable.SetValue(LayoutFlagsProperty, flags);
        }

        public interface IAbsoluteList<T> : IList<T> where T : View
        {
            void Add(View view, Rectangle bounds, AbsoluteLayoutFlags flags = AbsoluteLayoutFlags.None);

            void Add(View view, Point position);
        }

        private sealed class AbsoluteChildren : Collection<View>, IAbsoluteList<View>
        {
            public AbsoluteChildren(IList<View> inner) : base(inner)
            {
            }

            public void Add(View view, Rectangle bounds, AbsoluteLayoutFlags flags = AbsoluteLayoutFlags.None)
            {
                SetLayoutBounds(view, bounds);
                SetLayoutFlags(view, flags);
                Add(view);
            }

            public void Add(View view, Point position)
            {
                SetLayoutBounds(view, new Rectangle(position.X, position.Y, AutoSize, AutoSize));
                Add(view);
            }
        }
    }

    /// <summary>A value worked out from the relative layout (and another view) when the layout places its children.</summary>
    public sealed class Constraint
    {
        private Func<RelativeLayout, double> _measure;

        public static Constraint Constant(double size)
        {
            return new Constraint { _measure = p => size };
        }

        public static Constraint RelativeToParent(Func<RelativeLayout, double> measure)
        {
            return new Constraint { _measure = measure };
        }

        public static Constraint RelativeToView(View view, Func<RelativeLayout, View, double> measure)
        {
            return new Constraint { _measure = p => measure(p, view) };
        }

        internal double Compute(RelativeLayout parent)
        {
            return _measure(parent);
        }
    }

    public class RelativeLayout : Layout<View>
    {
        public static readonly BindableProperty XConstraintProperty = BindableProperty.CreateAttached("XConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty YConstraintProperty = BindableProperty.CreateAttached("YConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty WidthConstraintProperty = BindableProperty.CreateAttached("WidthConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty HeightConstraintProperty = BindableProperty.CreateAttached("HeightConstraint", typeof(Constraint), typeof(RelativeLayout), null);

        public RelativeLayout()
        {
            Children = new RelativeChildren(base.Children);
        }

        public new IRelativeList<View> Children { get; }

        public static void SetXConstraint(BindableObject bindable, Constraint value)
        {
            bindable.SetValue(XConstraintProperty, value);
        }

        public static void SetYConstraint(BindableObject bindable, Constraint value)
        {
            bindable.SetValue(YConstraintProperty, value);
        }

        public static void SetWidthConstraint(BindableObject bindable, Constraint value)
        {
            bindable.SetValue(WidthConstraintProperty, value);
        }

        public static void SetHeightConstraint(BindableObject bindable, Constraint value)
        {
            bindable.SetValue(HeightConstraintProperty, value);
        }

        /// <summary>Places each child where its constraints say, in the order they were added.</summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Xamarin.Forms does not follow insertion order here. It solves children in the order
            // of their constraint dependencies, so a view constrained to a view added after it is
            // still placed after that view.
            foreach (View child in Children)
            {
                var cx = (Constraint)child.GetValue(XConstraintProperty);
                var cy = (Constraint)child.GetValue(YConstraintProperty);
                var cw = (Constraint)child.GetValue(WidthConstraintProperty);
                var ch = (Constraint)child.GetValue(HeightConstraintProperty);
                SizeRequest request = child.Measure(width, height);
                child.Layout(new Rectangle(cx?.Compute(this) ?? 0, cy?.Compute(this) ?? 0,
                    cw?.Compute(this) ?? request.Request.Width, ch?.Compute(this) ?? request.Request.Height));
            }
        }

        public interface IRelativeList<T> : IList<T> where T : View
        {
            void Add(T view, Constraint xConstraint = null, Constraint yConstraint = null, Constraint widthConstraint = null, Constraint heightConstraint = null);
        }

        private sealed class RelativeChildren : Collection<View>, IRelativeList<View>
        {
            public RelativeChildren(IList<View> inner) : base(inner)
            {
            }

            public void Add(View view, Constraint xConstraint = null, Constraint yConstraint = null, Constraint widthConstraint = null, Constraint heightConstraint = null)
            {
                SetXConstraint(view, xConstraint);
                SetYConstraint(view, yConstraint);
                SetWidthConstraint(view, widthConstraint);
                SetHeightConstraint(view, heightConstraint);
                base.Add(view);
            }
        }
    }

    /// <summary>A view around one content view.</summary>
    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) => ((ContentView)b).OnContentChanged((View)o, (View)n));

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        private void OnContentChanged(View oldContent, View newContent)
        {
            RemoveLogicalChild(oldContent);
            AddLogicalChild(newContent);
            InvalidateLayout();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            Content?.Layout(new Rectangle(x, y, width, height));
        }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);

        public Frame()
        {
            Padding = new Thickness(20);
        }

        public bool HasShadow
        {
            get { return (bool)GetValue(HasShadowProperty); }
            set { SetValue(HasShadowProperty, value); }
        }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null,
            propertyChanged: (b, o, n) =>
            {
                ((ScrollView)b).RemoveLogicalChild((View)o);
                ((ScrollView)b).AddLogicalChild((View)n);
            });

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Content is given exactly the viewport rectangle here, so it is never larger than the
            // view and nothing scrolls. Xamarin.Forms lays the content out at its measured size in
            // the scrolling direction.
            Content?.Layout(new Rectangle(x, y, width, height));
        }
    }
}
