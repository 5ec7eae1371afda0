// Stand-in for Mono.Android (Android.Views, Android.Views.InputMethods, Android.Views.Animations), written from the program's callers.
// The screen is a device: views keep what is set on them (children, colours, texts, listeners, size) and draw nothing on their own.
// Host hooks: View.Layout(l, t, r, b) gives a size, PerformClick/PerformLongClick/DispatchTouchEvent tap it, ActionMode.Click taps
// a menu item, InputMethodManager.IsSoftInputShown tells whether the keyboard is up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Views
{
    /// <summary>
    /// Android view, window, inflater, menu, keyboard and animation classes kept as plain state:
    /// views hold what is set on them, a touch or drag goes only to the view it is dispatched on,
    /// and layouts are built by reading layout XML and creating widget types by reflection.
    /// </summary>
    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
        ForceNotFullscreen = 0x800,
        Secure = 0x2000,
        TranslucentStatus = 0x4000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        FillVertical = 112,
        Fill = 119,
        Start = 8388611,
        End = 8388613
    }

    public enum DescendantFocusability
    {
        BeforeDescendants = 0x20000,
        AfterDescendants = 0x40000,
        BlockDescendants = 0x60000
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 0xff,
        PointerIdMask = 0xff00,
        PointerIndexMask = 0xff00,
        PointerIdShift = 8,
        PointerIndexShift = 8
    }

    public enum DragAction
    {
        Started = 1,
        Location = 2,
        Drop = 3,
        Ended = 4,
        Entered = 5,
        Exited = 6
    }

    /// <summary>A touch: its action and the positions of its pointers. The host makes them with Obtain.</summary>
    public class MotionEvent : Java.Lang.Object
    {
        private readonly float[] _xs;
        private readonly float[] _ys;

        private MotionEvent(MotionEventActions action, float[] xs, float[] ys)
        {
            Action = action;
            _xs = xs;
            _ys = ys;
        }

        public static MotionEvent Obtain(MotionEventActions action, float[] xs, float[] ys)
        {
            return new MotionEvent(action, xs, ys);
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            // downTime, eventTime and metaState are ignored; only the action and one pointer
            // position are kept.
            return new MotionEvent(action, new[] { x }, new[] { y });
        }

        public MotionEventActions Action { get; }

        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;

        public int ActionIndex => ((int)Action & (int)MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift;

        public int PointerCount => _xs.Length;

        public float GetX() => _xs[0];

        public float GetY() => _ys[0];

        public float GetX(int pointerIndex) => _xs[pointerIndex];

        public float GetY(int pointerIndex) => _ys[pointerIndex];

        /// <summary>
        /// RawX and RawY give the same values as GetX and GetY here, unlike Android, where raw
        /// values are screen coordinates and GetX/GetY are relative to the view.
        /// </summary>
        public float RawX => _xs[0];

        public float RawY => _ys[0];
    }

    public class DragEvent : Java.Lang.Object
    {
        public DragEvent(DragAction action, float x, float y, ClipData clipData, Java.Lang.Object localState)
        {
            Action = action;
            X = x;
            Y = y;
            ClipData = clipData;
            LocalState = localState;
        }

        public DragAction Action { get; }

        public float X { get; }

        public float Y { get; }

        public float GetX() => X;

        public float GetY() => Y;

        public ClipData ClipData { get; }

        public Java.Lang.Object LocalState { get; }

        public bool Result { get; set; }
    }

    /// <summary>A view: keeps its id, tag, size, colours, visibility, parent and listeners; drawing is the host's business.</summary>
    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        private static int _nextId = 0x00100000;
        private readonly Binder _windowToken = new Binder();

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, Android.Util.IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public static int GenerateViewId() => Interlocked.Increment(ref _nextId);

        public Context Context { get; }

        public Android.Content.Res.Resources Resources => Context?.Resources ?? Android.Content.Res.Resources.System;

        public int Id { get; set; } = NoId;

        public Java.Lang.Object Tag { get; set; }

        public ViewGroup Parent { get; internal set; }

        public View RootView => Parent == null ? this : Parent.RootView;

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public ViewStates Visibility { get; set; } = ViewStates.Visible;

        /// <summary>
        /// A view with no parent counts as shown here, unlike Android, which returns false for a
        /// view not attached to a window.
        /// </summary>
        public bool IsShown => Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown);

        public virtual bool Enabled { get; set; } = true;

        public bool Clickable { get; set; }

        public bool LongClickable { get; set; }

        public bool Focusable { get; set; } = true;

        public bool IsFocused { get; private set; }

        public float Alpha { get; set; } = 1f;

        public Drawable Background { get; set; }

        /// <summary>The drawable resource set by SetBackgroundResource (0 when none).</summary>
        public int BackgroundResourceId { get; private set; }

        public bool WillNotDraw { get; private set; }

        /// <summary>How many times the view asked to be redrawn.</summary>
        public int InvalidateCount { get; private set; }

        public Android.Views.Animations.Animation Animation { get; private set; }

        public IBinder WindowToken => _windowToken;

        public event EventHandler Click;

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<TouchEventArgs> Touch;

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public class DragShadowBuilder : Java.Lang.Object
        {
            public DragShadowBuilder(View view)
            {
                View = view;
            }

            public View View { get; }
        }

        public void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
            BackgroundResourceId = 0;
        }

        public void SetBackgroundResource(int resid)
        {
            BackgroundResourceId = resid;
            Background = resid == 0 ? null : new Drawable { Name = Resources.GetResourceEntryName(resid) };
        }

        public void SetWillNotDraw(bool willNotDraw) => WillNotDraw = willNotDraw;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        /// <summary>
        /// Only counts the request; nothing is redrawn, unlike Android, which schedules a redraw.
        /// </summary>
        public void Invalidate() => InvalidateCount++;

        /// <summary>
        /// Empty in this stub, unlike Android, which schedules a new layout pass.
        /// </summary>
        public void RequestLayout()
        {
        }

        /// <summary>Host hook: places the view; OnSizeChanged runs when its size changes.</summary>
        public void Layout(int left, int top, int right, int bottom)
        {
            var oldWidth = Width;
            var oldHeight = Height;
            Left = left;
            Top = top;
            Width = right - left;
            Height = bottom - top;
            if (oldWidth != Width || oldHeight != Height)
            {
                OnSizeChanged(Width, Height, oldWidth, oldHeight);
            }

            OnLayout(oldWidth != Width || oldHeight != Height, left, top, right, bottom);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        /// <summary>Draws the background, the view, then its children (only a Canvas over a Bitmap shows anything).</summary>
        public void Draw(Canvas canvas)
        {
            if (Background != null)
            {
                Background.SetBounds(0, 0, Width, Height);
                Background.Draw(canvas);
            }

            OnDraw(canvas);
            DispatchDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void DispatchDraw(Canvas canvas)
        {
        }

        public void GetLocationOnScreen(int[] location)
        {
            // Sums only the Left and Top of this view and its ancestors, with no scroll offsets or
            // window position as Android adds.
            var x = 0;
            var y = 0;
            for (var view = this; view != null; view = view.Parent)
            {
                x += view.Left;
                y += view.Top;
            }

            location[0] = x;
            location[1] = y;
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled || !Clickable || (e.Action & MotionEventActions.Mask) != MotionEventActions.Up)
            {
                return Clickable;
            }

            PerformClick();
            return true;
        }

        /// <summary>Host hook: a touch on the view (the Touch listener first, then OnTouchEvent).</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            // The Touch listener runs even when the view is disabled, unlike Android, which skips
            // it then; ViewGroup does not override this, so touches never reach children, unlike
            // Android.
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }

            return OnTouchEvent(e);
        }

        public virtual bool OnDragEvent(DragEvent e) => false;

        /// <summary>
        /// There is no drag listener, and a ViewGroup does not pass the event to its children,
        /// unlike Android.
        /// </summary>
        public bool DispatchDragEvent(DragEvent e) => OnDragEvent(e);

        /// <summary>Host hook: taps the view.</summary>
        public bool PerformClick()
        {
            if (Click == null)
            {
                return false;
            }

            Click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Host hook: long-presses the view.</summary>
        public bool PerformLongClick()
        {
            if (LongClick == null)
            {
                return false;
            }

            var args = new LongClickEventArgs(true);
            LongClick(this, args);
            return args.Handled;
        }

        /// <summary>The drag that was started (the host drops it on a view with DispatchDragEvent).</summary>
        public static (ClipData Data, Java.Lang.Object LocalState, View Source)? CurrentDrag { get; private set; }

        public bool StartDragAndDrop(ClipData data, DragShadowBuilder shadowBuilder, Java.Lang.Object myLocalState, int flags)
        {
            // Only records the drag; no Started event goes to any view, unlike Android, which
            // sends it to every view.
            CurrentDrag = (data, myLocalState, this);
            return true;
        }

        public bool StartDrag(ClipData data, DragShadowBuilder shadowBuilder, Java.Lang.Object myLocalState, int flags)
        {
            return StartDragAndDrop(data, shadowBuilder, myLocalState, flags);
        }

        /// <summary>
        /// Only stores the animation; Alpha and position never change, unlike Android, which runs
        /// it.
        /// </summary>
        public void StartAnimation(Android.Views.Animations.Animation animation) => Animation = animation;

        public void ClearAnimation() => Animation = null;

        public bool RequestFocus()
        {
            // Only Focusable is checked; visibility and the parent's DescendantFocusability are
            // ignored, unlike Android, where they can refuse focus.
            if (!Focusable)
            {
                return false;
            }

            (RootView.FindFocus())?.ClearFocus();
            IsFocused = true;
            return true;
        }

        public void ClearFocus()
        {
            IsFocused = false;
            if (this is ViewGroup group)
            {
                group.FindFocus()?.ClearFocus();
            }
        }

        public virtual View FindFocus() => IsFocused ? this : null;

        public virtual View FindViewById(int id) => Id == id ? this : null;

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public virtual View FindViewWithTag(Java.Lang.Object tag) => Equals(Tag, tag) ? this : null;
    }

    /// <summary>A view with children.</summary>
    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context)
        {
        }

        public ViewGroup(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context)
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public DescendantFocusability DescendantFocusability { get; set; } = DescendantFocusability.BeforeDescendants;

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public int IndexOfChild(View child) => _children.IndexOf(child);

        public void AddView(View child) => AddView(child, -1);

        public void AddView(View child, LayoutParams layoutParams)
        {
            child.LayoutParameters = layoutParams;
            AddView(child, -1);
        }

        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null)
            {
                throw new InvalidOperationException("The specified child already has a parent.");
            }

            _children.Insert(index < 0 || index > _children.Count ? _children.Count : index, child);
            child.Parent = this;
            OnViewAdded(child);
        }

        public virtual void RemoveView(View child)
        {
            if (_children.Remove(child))
            {
                child.Parent = null;
            }
        }

        public void RemoveViewAt(int index) => RemoveView(GetChildAt(index));

        public virtual void RemoveAllViews()
        {
            foreach (var child in _children)
            {
                child.Parent = null;
            }

            _children.Clear();
        }

        public virtual void OnViewAdded(View child)
        {
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (var child in _children.ToList())
            {
                var saved = canvas.Save();
                canvas.Translate(child.Left, child.Top);
                child.Draw(canvas);
                canvas.Restore();
            }
        }

        public override View FindFocus() => base.FindFocus() ?? _children.Select(x => x.FindFocus()).FirstOrDefault(x => x != null);

        public override View FindViewById(int id) => base.FindViewById(id) ?? _children.Select(x => x.FindViewById(id)).FirstOrDefault(x => x != null);

        public override View FindViewWithTag(Java.Lang.Object tag) => base.FindViewWithTag(tag) ?? _children.Select(x => x.FindViewWithTag(tag)).FirstOrDefault(x => x != null);
    }

    public class Display : Java.Lang.Object
    {
        public int Width => Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels;

        public int Height => Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels;

        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
            var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            outMetrics.WidthPixels = metrics.WidthPixels;
            outMetrics.HeightPixels = metrics.HeightPixels;
            outMetrics.Density = metrics.Density;
            outMetrics.DensityDpi = metrics.DensityDpi;
            outMetrics.ScaledDensity = metrics.ScaledDensity;
            outMetrics.Xdpi = metrics.Xdpi;
            outMetrics.Ydpi = metrics.Ydpi;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>An activity's window: its flags and its root view.</summary>
    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }

        public ViewGroup DecorView { get; } = new Android.Widget.FrameLayout(Android.App.Application.Context);

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
    }

    /// <summary>Builds views from the app's layout resources (embedded layout/NAME.xml): element names are widget classes.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";

        public LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(Android.Content.Res.Resources.Layout(resource));
            // When attachToRoot is false, root is not used to build layout parameters, unlike
            // Android.
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }

            return view;
        }

        private View Build(XElement element)
        {
            var name = element.Name.LocalName;
            var type = name.Contains('.') ? Type.GetType(name, false, true) : new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }
                .Select(ns => typeof(View).Assembly.GetType(ns + name)).FirstOrDefault(x => x != null);
            if (type == null)
            {
                throw new InflateException("Binary XML file: Error inflating class " + name);
            }

            // Only the (Context) constructor is called; the view gets no attribute set, unlike
            // Android, which calls the (Context, IAttributeSet) constructor. Attributes other than
            // the five handled below are dropped.
            var view = (View)Activator.CreateInstance(type, Context);
            var resources = Context?.Resources ?? Android.Content.Res.Resources.System;
            foreach (var attribute in element.Attributes().Where(x => x.Name.Namespace == AndroidNs))
            {
                var value = attribute.Value;
                int Ref(string kind) => resources.GetIdentifier(value.Substring(value.IndexOf('/') + 1), kind, null);
                switch (attribute.Name.LocalName)
                {
                    case "id":
                        var id = Ref("id");
                        view.Id = id != 0 ? id : View.GenerateViewId();
                        break;
                    case "text" when view is Android.Widget.TextView text:
                        text.Text = value.StartsWith("@string/") ? resources.GetString(Ref("string")) : value;
                        break;
                    case "orientation" when view is Android.Widget.LinearLayout linear:
                        linear.Orientation = value == "vertical" ? Android.Widget.Orientation.Vertical : Android.Widget.Orientation.Horizontal;
                        break;
                    case "src" when view is Android.Widget.ImageView image:
                        image.SetImageResource(Ref("drawable"));
                        break;
                    case "background":
                        if (value.StartsWith("#"))
                        {
                            view.SetBackgroundColor(Color.ParseColor(value));
                        }
                        else
                        {
                            view.SetBackgroundResource(Ref("drawable"));
                        }

                        break;
                }
            }

            int Size(string attributeName)
            {
                var value = (string)element.Attribute(XName.Get(attributeName, AndroidNs));
                // Every number is multiplied by Density whatever its unit, unlike Android, which
                // leaves px unscaled and uses the scaled density for sp.
                return value == null || value == "wrap_content" ? ViewGroup.LayoutParams.WrapContent
                    : value == "match_parent" || value == "fill_parent" ? ViewGroup.LayoutParams.MatchParent
                    : (int)(float.Parse(new string(value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()), System.Globalization.CultureInfo.InvariantCulture) * resources.DisplayMetrics.Density);
            }

            view.LayoutParameters = new ViewGroup.LayoutParams(Size("layout_width"), Size("layout_height"));
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Build(child));
            }

            return view;
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message)
        {
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string TitleFormatted { get; }
        int IconResourceId { get; }
        bool IsVisible { get; }
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetTitle(string title);
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        void Clear();
    }

    internal class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItem> _items = new List<MenuItem>();

        public int Size() => _items.Count;

        public IMenuItem GetItem(int index) => _items[index];

        public IMenuItem Add(string title) => Add(0, 0, 0, title);

        /// <summary>
        /// groupId and order are ignored and items stay in the order they were added, unlike
        /// Android, which sorts by order.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(itemId, title);
            _items.Add(item);
            return item;
        }

        public void Clear() => _items.Clear();

        private class MenuItem : Java.Lang.Object, IMenuItem
        {
            public MenuItem(int itemId, string title)
            {
                ItemId = itemId;
                TitleFormatted = title;
            }

            public int ItemId { get; }

            public string TitleFormatted { get; private set; }

            public int IconResourceId { get; private set; }

            public bool IsVisible { get; private set; } = true;

            public IMenuItem SetIcon(int iconRes)
            {
                IconResourceId = iconRes;
                return this;
            }

            public IMenuItem SetVisible(bool visible)
            {
                IsVisible = visible;
                return this;
            }

            public IMenuItem SetTitle(string title)
            {
                TitleFormatted = title;
                return this;
            }

            public override string ToString() => TitleFormatted;
        }
    }

    /// <summary>The contextual action bar started by Activity.StartActionMode: its menu and its callback.</summary>
    public class ActionMode : Java.Lang.Object
    {
        private readonly ICallback _callback;
        private readonly Action _onFinished;
        private bool _finished;

        public interface ICallback
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            bool OnCreateActionMode(ActionMode mode, IMenu menu);
            void OnDestroyActionMode(ActionMode mode);
            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }

        internal ActionMode(ICallback callback, Action onFinished)
        {
            _callback = callback;
            _onFinished = onFinished;
        }

        public IMenu Menu { get; } = new Menu();

        public string Title { get; set; }

        public Java.Lang.Object Tag { get; set; }

        public bool IsFinished => _finished;

        public void Invalidate() => _callback.OnPrepareActionMode(this, Menu);

        /// <summary>Host hook: taps a menu item of the bar.</summary>
        public bool Click(IMenuItem item) => !_finished && _callback.OnActionItemClicked(this, item);

        public void Finish()
        {
            if (_finished)
            {
                return;
            }

            _finished = true;
            _onFinished?.Invoke();
            _callback.OnDestroyActionMode(this);
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2
    }

    /// <summary>The soft keyboard: only whether it is shown.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Static, so one flag is shared by every manager.
        /// </summary>
        public static bool IsSoftInputShown { get; private set; }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            // The view is ignored and the keyboard always comes up, unlike Android, which refuses
            // when the view is not the one being served.
            IsSoftInputShown = true;
            return true;
        }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            var wasShown = IsSoftInputShown;
            IsSoftInputShown = false;
            return wasShown;
        }

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => IsSoftInputShown = !IsSoftInputShown;

        /// <summary>
        /// Reports the keyboard flag, unlike Android, where it tells whether the focused view
        /// accepts text input.
        /// </summary>
        public bool IsAcceptingText => IsSoftInputShown;
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator
    {
        float GetInterpolation(float input);
    }

    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => 1f - (1f - input) * (1f - input);
    }

    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }

        public IInterpolator Interpolator { get; set; }
    }

    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha)
        {
            FromAlpha = fromAlpha;
            ToAlpha = toAlpha;
        }

        public float FromAlpha { get; }

        public float ToAlpha { get; }
    }
}
