// Stand-in for the AndroidX libraries of Mono.Android apps (AppCompat, Core, RecyclerView), written from the program's callers.
// FileProvider makes content://AUTHORITY/ROOT/relative/path uris for real files and maps them back (ROOT: files, cache,
// external_files, external_cache, external, root).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;

namespace AndroidX.Core.Content
{
    public class FileProvider : ContentProvider
    {
        /// <summary>
        /// The roots are fixed for every authority and the root entry matches any path; Android's
        /// FileProvider takes its roots and their names from the paths XML named in the provider's
        /// meta-data.
        /// </summary>
        private static IEnumerable<(string Name, string Folder)> Roots(Context context)
        {
            yield return ("files", context.FilesDir.AbsolutePath);
            yield return ("cache", context.CacheDir.AbsolutePath);
            yield return ("external_files", Android.App.Application.Folder(Path.Combine("sdcard", "Android", "data", context.PackageName, "files")));
            yield return ("external_cache", context.ExternalCacheDir.AbsolutePath);
            yield return ("external", Android.OS.Environment.ExternalStorageDirectory.AbsolutePath);
            yield return ("root", "/");
        }

        /// <summary>The content uri of a file, under the narrowest root that holds it.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var path = file.AbsolutePath;
            foreach (var root in Roots(context))
            {
                var folder = root.Folder.TrimEnd('/') + "/";
                if (path.StartsWith(folder) || root.Name == "root")
                {
                    var relative = root.Name == "root" ? path.TrimStart('/') : path.Substring(folder.Length);
                    return Android.Net.Uri.FromParts("content", authority, new[] { root.Name }.Concat(relative.Split('/')));
                }
            }

            throw new ArgumentException("Failed to find configured root that contains " + path);
        }

        /// <summary>The real file behind a FileProvider uri, or null when it is none.</summary>
        public static Java.IO.File GetFileForUri(Android.Net.Uri uri)
        {
            var segments = uri.PathSegments;
            if (uri.Scheme != "content" || segments.Count < 2 || segments.Skip(1).Any(x => x == ".."))
            {
                return null;
            }

            var root = Roots(Android.App.Application.Context).FirstOrDefault(x => x.Name == segments[0]);
            return root.Name == null ? null : new Java.IO.File(Path.Combine(new[] { root.Folder }.Concat(segments.Skip(1)).ToArray()));
        }
    }

    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static Android.Graphics.Color GetColor(Context context, int id) => context.Resources.GetColor(id);
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);

        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale(permission);
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>A list of view holders: after SetAdapter or a data change it binds one holder per position (the host reads them).</summary>
    public class RecyclerView : ViewGroup
    {
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private Adapter _adapter;
        private LayoutManager _layoutManager;

        public RecyclerView(Context context) : base(context)
        {
        }

        /// <summary>
        /// The layout manager is only stored: holders are made and bound without one, whereas
        /// RecyclerView skips layout when none is set.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) => _layoutManager = layout;

        public LayoutManager GetLayoutManager() => _layoutManager;

        public void SetAdapter(Adapter adapter)
        {
            _adapter?.Detach(this);
            _adapter = adapter;
            _adapter?.Attach(this);
            Refresh();
        }

        public Adapter GetAdapter() => _adapter;

        public IReadOnlyList<ViewHolder> ViewHolders => _holders.ToList();

        public ViewHolder FindViewHolderForLayoutPosition(int position) => _holders.FirstOrDefault(x => x.LayoutPosition == position);

        public ViewHolder FindViewHolderForAdapterPosition(int position) => _holders.FirstOrDefault(x => x.AdapterPosition == position);

        internal void Refresh()
        {
            var count = _adapter?.ItemCount ?? 0;
            while (_holders.Count > count)
            {
                var last = _holders[_holders.Count - 1];
                _holders.RemoveAt(_holders.Count - 1);
                RemoveView(last.ItemView);
                _adapter?.OnViewDetachedFromWindow(last);
                last.Position = -1;
            }

            for (var position = 0; position < count; position++)
            {
                if (position == _holders.Count)
                {
                    var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(position));
                    _holders.Add(holder);
                    AddView(holder.ItemView);
                }

                // A holder kept from an earlier pass is rebound even when GetItemViewType now
                // gives another type; RecyclerView would bind a holder made for that type.
                Bind(position);
            }
        }

        internal void Bind(int position)
        {
            if (position >= 0 && position < _holders.Count)
            {
                _holders[position].Position = position;
                _adapter.OnBindViewHolder(_holders[position], position);
            }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }

            internal int Position { get; set; } = -1;

            public int AdapterPosition => Position;

            public int LayoutPosition => Position;

            public int BindingAdapterPosition => Position;
        }

        public abstract class Adapter : Java.Lang.Object
        {
            private readonly List<RecyclerView> _views = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder)
            {
            }

            internal void Attach(RecyclerView view) => _views.Add(view);

            internal void Detach(RecyclerView view) => _views.Remove(view);

            public void NotifyDataSetChanged()
            {
                foreach (var view in _views.ToList())
                {
                    view.Refresh();
                }
            }

            public void NotifyItemChanged(int position)
            {
                foreach (var view in _views.ToList())
                {
                    view.Bind(position);
                }
            }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }
    }
}

namespace Android.Content
{
    public abstract class ContentProvider : Java.Lang.Object
    {
    }
}
