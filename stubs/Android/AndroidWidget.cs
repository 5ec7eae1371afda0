// Stand-in for Mono.Android (Android.Widget, Android.Webkit, Android.Text), written from the program's callers.
// Widgets keep what is set on them (texts, colours, checked state, adapters, listeners, images); nothing is drawn.
// Host hooks: ListView.PerformItemClick / PerformItemLongClick, CompoundButton.PerformClick toggles, Toast.Shown lists the toasts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    /// <summary>A short message; every shown text stays in Toast.Shown.</summary>
    public class Toast : Java.Lang.Object
    {
        private static readonly List<string> ShownList = new List<string>();

        private Toast(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public static IReadOnlyList<string> Shown
        {
            get
            {
                lock (ShownList)
                {
                    return ShownList.ToList();
                }
            }
        }

        /// <summary>
        /// The context and the duration are ignored; Android uses the duration to choose how long
        /// the toast stays on screen.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            lock (ShownList)
            {
                ShownList.Add(Text);
            }
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public virtual string Text { get; set; }

        public Color TextColor { get; private set; } = Color.Black;

        public Typeface Typeface { get; set; }

        public float TextSize { get; set; } = 14f;

        public int TextAppearance { get; private set; }

        public int MaxLines { get; private set; } = int.MaxValue;

        public GravityFlags Gravity { get; set; }

        public void SetTextColor(Color color) => TextColor = color;

        /// <summary>
        /// Only the style id is kept; Android applies the style's text attributes such as colour
        /// and size, so TextColor and TextSize do not change here.
        /// </summary>
        public void SetTextAppearance(int resId) => TextAppearance = resId;

        public void SetTextAppearance(Context context, int resId) => TextAppearance = resId;

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;

        public void SetSingleLine() => SetSingleLine(true);

        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;

        public override string ToString() => Text;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        /// <summary>
        /// Any index is stored; Android throws IndexOutOfBoundsException when the index lies
        /// outside the text.
        /// </summary>
        public void SetSelection(int index) => Selection = index;

        public int Selection { get; private set; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }
    }

    public class CompoundButton : Button
    {
        private bool _checked;

        public CompoundButton(Context context) : base(context)
        {
            Click += (sender, args) => Toggle();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                {
                    return;
                }

                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                OnCheckedChanged();
            }
        }

        internal virtual void OnCheckedChanged()
        {
        }

        public virtual void Toggle() => Checked = !Checked;
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public string TextOn { get; set; }

        public string TextOff { get; set; }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        /// <summary>A radio button is not unchecked by tapping it.</summary>
        public override void Toggle()
        {
            if (!Checked)
            {
                Checked = true;
            }
        }

        internal override void OnCheckedChanged()
        {
            if (Checked && Parent is RadioGroup group)
            {
                group.Check(Id);
            }
        }
    }

    public class ImageView : View
    {
        public enum ScaleType
        {
            Matrix,
            FitXy,
            FitStart,
            FitCenter,
            FitEnd,
            Center,
            CenterCrop,
            CenterInside
        }

        private ScaleType _scaleType = ScaleType.FitCenter;

        public ImageView(Context context) : base(context)
        {
        }

        public Drawable Drawable { get; private set; }

        /// <summary>The bitmap last set (null when the image is a drawable without pixels).</summary>
        public Bitmap ImageBitmap => (Drawable as BitmapDrawable)?.Bitmap;

        public int ImageResourceId { get; private set; }

        public void SetImageBitmap(Bitmap bitmap)
        {
            Drawable = bitmap == null ? null : new BitmapDrawable(Resources, bitmap);
            ImageResourceId = 0;
            Invalidate();
        }

        public void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
            ImageResourceId = 0;
            Invalidate();
        }

        public void SetImageResource(int resId)
        {
            ImageResourceId = resId;
            // No image is loaded: the drawable only carries the resource's entry name, whereas
            // Android decodes the resource into a real drawable.
            Drawable = resId == 0 ? null : new Drawable { Name = Resources.GetResourceEntryName(resId) };
            Invalidate();
        }

        public void SetScaleType(ScaleType scaleType) => _scaleType = scaleType;

        public ScaleType GetScaleType() => _scaleType;

        protected override void OnDraw(Canvas canvas)
        {
            if (Drawable != null)
            {
                Drawable.SetBounds(PaddingLeft, PaddingTop, Width - PaddingRight, Height - PaddingBottom);
                Drawable.Draw(canvas);
            }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public float Weight { get; set; }
        }
    }

    /// <summary>Radio buttons of which at most one is checked; children get an id when they have none.</summary>
    public class RadioGroup : LinearLayout
    {
        private bool _checking;

        public RadioGroup(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height, weight)
            {
            }
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public int CheckedRadioButtonId { get; private set; } = NoId;

        public override void OnViewAdded(View child)
        {
            // Any child without an id gets a generated one; Android's RadioGroup does this only
            // for radio buttons.
            if (child.Id == NoId)
            {
                child.Id = GenerateViewId();
            }

            if (child is RadioButton button && button.Checked)
            {
                Check(button.Id);
            }
        }

        public void Check(int id)
        {
            if (_checking || (id != NoId && id == CheckedRadioButtonId))
            {
                return;
            }

            _checking = true;
            try
            {
                for (var i = 0; i < ChildCount; i++)
                {
                    if (GetChildAt(i) is RadioButton button)
                    {
                        button.Checked = button.Id == id;
                    }
                }
            }
            finally
            {
                _checking = false;
            }

            CheckedRadioButtonId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public void ClearCheck() => Check(NoId);
    }

    public class NumberPicker : LinearLayout
    {
        private int _value;

        public NumberPicker(Context context) : base(context)
        {
        }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public bool WrapSelectorWheel { get; set; } = true;

        public int Value
        {
            get => _value;
            // The value is clamped to MinValue..MaxValue when it is set, but later changes to
            // MinValue or MaxValue leave a stored value outside the new range; Android moves the
            // value into the range when the limits change.
            set => _value = Math.Max(MinValue, Math.Min(MaxValue, value));
        }

        public string[] DisplayedValues { get; private set; }

        public void SetDisplayedValues(string[] displayedValues) => DisplayedValues = displayedValues;

        public string[] GetDisplayedValues() => DisplayedValues;
    }

    public interface IAdapter
    {
        int Count { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        int ViewTypeCount { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        int GetItemViewType(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    /// <summary>An adapter that tells its observers when its data changes.</summary>
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        private readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual bool HasStableIds => false;

        public virtual bool IsEmpty => Count == 0;

        public virtual int ViewTypeCount => 1;

        public virtual int GetItemViewType(int position) => 0;

        public virtual bool AreAllItemsEnabled() => true;

        public virtual bool IsEnabled(int position) => true;

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public virtual void RegisterDataSetObserver(DataSetObserver observer) => _observers.Add(observer);

        public virtual void UnregisterDataSetObserver(DataSetObserver observer) => _observers.Remove(observer);

        public virtual void NotifyDataSetChanged()
        {
            foreach (var observer in _observers.ToList())
            {
                observer.OnChanged();
            }
        }

        public virtual void NotifyDataSetInvalidated()
        {
            foreach (var observer in _observers.ToList())
            {
                observer.OnInvalidated();
            }
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(this[position]);
    }

    /// <summary>Wraps an adapter with header and footer rows.</summary>
    public class HeaderViewListAdapter : Java.Lang.Object, IListAdapter
    {
        private readonly IList<View> _headers;
        private readonly IList<View> _footers;

        public HeaderViewListAdapter(IList<View> headerViewInfos, IList<View> footerViewInfos, IListAdapter adapter)
        {
            _headers = headerViewInfos ?? new List<View>();
            _footers = footerViewInfos ?? new List<View>();
            WrappedAdapter = adapter;
        }

        public IListAdapter WrappedAdapter { get; }

        public int HeadersCount => _headers.Count;

        public int FootersCount => _footers.Count;

        private int Inner => WrappedAdapter?.Count ?? 0;

        public int Count => _headers.Count + Inner + _footers.Count;

        public bool HasStableIds => WrappedAdapter?.HasStableIds ?? false;

        public bool IsEmpty => Inner == 0;

        /// <summary>
        /// One more than the wrapped adapter's count, and 1 with no adapter; Android returns the
        /// wrapped adapter's count unchanged when there is one.
        /// </summary>
        public int ViewTypeCount => (WrappedAdapter?.ViewTypeCount ?? 0) + 1;

        /// <summary>
        /// Header and footer rows give null; Android returns the data object stored with each
        /// header or footer.
        /// </summary>
        public Java.Lang.Object GetItem(int position) => Row(position, i => WrappedAdapter.GetItem(i), null);

        public long GetItemId(int position) => Row(position, i => WrappedAdapter.GetItemId(i), -1L);

        public int GetItemViewType(int position) => Row(position, i => WrappedAdapter.GetItemViewType(i), -2);

        public View GetView(int position, View convertView, ViewGroup parent)
        {
            if (position < _headers.Count)
            {
                return _headers[position];
            }

            return Row(position, i => WrappedAdapter.GetView(i, convertView, parent), _footers[position - _headers.Count - Inner]);
        }

        public bool AreAllItemsEnabled() => WrappedAdapter?.AreAllItemsEnabled() ?? true;

        public bool IsEnabled(int position) => Row(position, i => WrappedAdapter.IsEnabled(i), false);

        public void RegisterDataSetObserver(DataSetObserver observer) => WrappedAdapter?.RegisterDataSetObserver(observer);

        public void UnregisterDataSetObserver(DataSetObserver observer) => WrappedAdapter?.UnregisterDataSetObserver(observer);

        private TResult Row<TResult>(int position, Func<int, TResult> inner, TResult outside)
        {
            var index = position - _headers.Count;
            return index >= 0 && index < Inner ? inner(index) : outside;
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        public interface IOnItemClickListener
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public interface IOnItemLongClickListener
        {
            bool OnItemLongClick(AdapterView parent, View view, int position, long id);
        }

        public IOnItemClickListener OnItemClickListener { get; set; }

        public IOnItemLongClickListener OnItemLongClickListener { get; set; }

        /// <summary>Host hook: taps a row.</summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            if (OnItemClickListener == null)
            {
                return false;
            }

            OnItemClickListener.OnItemClick(this, view, position, id);
            return true;
        }

        /// <summary>Host hook: long-presses a row.</summary>
        public bool PerformItemLongClick(View view, int position, long id)
        {
            return OnItemLongClickListener != null && OnItemLongClickListener.OnItemLongClick(this, view, position, id);
        }
    }

    /// <summary>A list: its rows are the adapter's views (the host asks the adapter for them).</summary>
    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter { get; set; }

        public int Count => Adapter?.Count ?? 0;
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool BuiltInZoomControls { get; set; }

        public bool DisplayZoomControls { get; set; } = true;

        public bool JavaScriptEnabled { get; set; }
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
        bool IsForMainFrame { get; }
        string Method { get; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
    }

    /// <summary>A web view: keeps its settings, client and the url it shows, reads the page of an asset or file url; links go through its client.</summary>
    public class WebView : ViewGroup
    {
        private const string AssetUrl = "file:///android_asset/";

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public WebViewClient WebViewClient { get; private set; }

        public string Url { get; private set; }

        /// <summary>The text the loaded page shows, a line a block (null for a url that is not an asset or file).</summary>
        public string Text { get; private set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public void LoadUrl(string url)
        {
            Url = url;
            Text = null;
            if (url == null || !url.StartsWith("file://"))
            {
                return;
            }

            try
            {
                using (var reader = new System.IO.StreamReader(url.StartsWith(AssetUrl) ? Context.Assets.Open(url.Substring(AssetUrl.Length)) : System.IO.File.OpenRead(new Uri(url).LocalPath)))
                {
                    var html = Regex.Replace(reader.ReadToEnd(), "<head.*?</head>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    var lines = Regex.Replace(html, "<[^>]*>", "\n").Split('\n').Select(x => System.Net.WebUtility.HtmlDecode(x).Trim());
                    Text = string.Join("\n", lines.Where(x => x.Length > 0));
                }
            }
            catch (System.IO.IOException)
            {
                Text = "Webpage not available";
            }
        }

        /// <summary>Host hook: the user follows a link in the page.</summary>
        public void FollowLink(string url)
        {
            if (WebViewClient == null || !WebViewClient.ShouldOverrideUrlLoading(this, new Request(Android.Net.Uri.Parse(url))))
            {
                LoadUrl(url);
            }
        }

        private class Request : Java.Lang.Object, IWebResourceRequest
        {
            public Request(Android.Net.Uri url)
            {
                Url = url;
            }

            public Android.Net.Uri Url { get; }

            public bool IsForMainFrame => true;

            public string Method => "GET";
        }
    }

    public class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// Only these extensions are known, so any other gives null from GetMimeTypeFromExtension;
        /// Android's map holds far more types.
        /// </summary>
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>
        {
            ["pdf"] = "application/pdf",
            ["html"] = "text/html",
            ["htm"] = "text/html",
            ["xml"] = "text/xml",
            ["txt"] = "text/plain",
            ["csv"] = "text/comma-separated-values",
            ["json"] = "application/json",
            ["zip"] = "application/zip",
            ["png"] = "image/png",
            ["jpg"] = "image/jpeg",
            ["jpeg"] = "image/jpeg",
            ["bmp"] = "image/bmp",
            ["gif"] = "image/gif",
            ["webp"] = "image/webp"
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        /// <summary>The extension of the last path segment ("" when it has none).</summary>
        public static string GetFileExtensionFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            var path = url.Split('#')[0].Split('?')[0];
            var name = path.Substring(path.LastIndexOf('/') + 1);
            var dot = name.LastIndexOf('.');
            return dot >= 0 && Regex.IsMatch(name, "^[a-zA-Z_0-9.\\-()%]+$") ? name.Substring(dot + 1) : string.Empty;
        }

        public string GetMimeTypeFromExtension(string extension) => extension != null && Types.TryGetValue(extension.ToLowerInvariant(), out var type) ? type : null;

        public string GetExtensionFromMimeType(string mimeType) => Types.Where(x => x.Value == mimeType).Select(x => x.Key).FirstOrDefault();

        public bool HasExtension(string extension) => GetMimeTypeFromExtension(extension) != null;
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63
    }

    /// <summary>HTML turned into its text: tags dropped, line and paragraph ends kept, entities decoded.</summary>
    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        /// <summary>
        /// The flags are ignored and the result carries no style spans, only text: blocks always
        /// end in two line breaks, whereas Android's compact mode separates them with one.
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var text = Regex.Replace(source ?? string.Empty, "<(script|style)[^>]*>.*?</\\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "\\s+", " ");
            text = Regex.Replace(text, "<br\\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "</(p|div|h[1-6]|li|tr)>", "\n\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", string.Empty);
            return new Spanned(System.Net.WebUtility.HtmlDecode(text).Trim());
        }

        private class Spanned : Java.Lang.Object, ISpanned
        {
            private readonly string _text;

            public Spanned(string text)
            {
                _text = text;
            }

            public override string ToString() => _text;
        }
    }
}
