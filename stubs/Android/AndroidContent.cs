// Stand-in for Mono.Android (Android.Content, Android.Content.PM, Android.Content.Res, Android.Database, Android.Provider),
// written from the program's callers. Folders, preferences and content are real files under Android.App.Application.DataRoot.
// The app's package name and version are read from its AndroidManifest.xml (built in as a resource).
// Host hooks: PackageManager.AddOutsideActivity (the other apps of the phone), PackageManager.VersionName/VersionCode/LauncherActivity,
// ContentResolver.RegisterContent (a content:// uri another app hands over), Application.SetAssetsRoot (the app's assets).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.OS;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
        Append = 32768
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        ClearTask = 0x8000,
        NewDocument = 0x80000,
        ReorderToFront = 0x20000,
        ClearTop = 0x4000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000,
        NewTask = 0x10000000
    }

    /// <summary>The app's context: real folders under the data root, preferences, services, activities.</summary>
    public class Context : Java.Lang.Object
    {
        public const string WifiService = "wifi";
        public const string ConnectivityService = "connectivity";
        public const string AlarmService = "alarm";
        public const string InputMethodService = "input_method";
        public const string TelephonyService = "phone";
        public const string LayoutInflaterService = "layout_inflater";

        private static readonly Dictionary<string, Java.Lang.Object> Services = new Dictionary<string, Java.Lang.Object>();
        private static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> Receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

        public virtual string PackageName => Application.HostPackageName;

        public virtual Context ApplicationContext => Application.Context;

        public Java.IO.File FilesDir => new Java.IO.File(Application.Folder("files"));

        public Java.IO.File CacheDir => new Java.IO.File(Application.Folder("cache"));

        public Java.IO.File ExternalCacheDir => new Java.IO.File(Application.Folder(ExternalAppFolder("cache")));

        public Java.IO.File GetExternalFilesDir(string type)
        {
            return new Java.IO.File(Application.Folder(ExternalAppFolder(type == null ? "files" : Path.Combine("files", type))));
        }

        public Java.IO.File GetDir(string name, FileCreationMode mode)
        {
            return new Java.IO.File(Application.Folder("app_" + name));
        }

        private string ExternalAppFolder(string sub)
        {
            return Path.Combine("sdcard", "Android", "data", PackageName, sub);
        }

        public Resources Resources => Resources.System;

        public PackageManager PackageManager => PackageManager.Instance;

        public ContentResolver ContentResolver => ContentResolver.Instance;

        public AssetManager Assets => AssetManager.Instance;

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return SharedPreferences.Get(name);
        }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        /// <summary>The phone's services, one of each (the radio, the keyboard, the alarms are plain stand-ins).</summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            lock (Services)
            {
                if (!Services.TryGetValue(name, out var service))
                {
                    service = name switch
                    {
                        WifiService => new Android.Net.Wifi.WifiManager(),
                        ConnectivityService => new Android.Net.ConnectivityManager(),
                        InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                        AlarmService => new AlarmManager(),
                        TelephonyService => new Android.Telephony.TelephonyManager(),
                        LayoutInflaterService => new Android.Views.LayoutInflater(this),
                        _ => null
                    };
                    // The service cache is static and shared by every context, so the layout
                    // inflater stays bound to whichever context asked for it first; on Android
                    // each activity gets an inflater of its own.
                    Services[name] = service;
                }

                return service;
            }
        }

        public virtual void StartActivity(Intent intent)
        {
            Application.Launch(this, intent, -1);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        public Permission CheckSelfPermission(string permission)
        {
            return Application.IsGranted(permission) ? Permission.Granted : Permission.Denied;
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers)
            {
                Receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            }

            // This always returns null, while Android returns the current sticky broadcast that
            // matches the filter, such as the battery status.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers)
            {
                // A receiver that was never registered is silently ignored here, where Android
                // throws IllegalArgumentException.
                Receivers.RemoveAll(x => x.Key == receiver);
            }
        }

        /// <summary>Hands the intent to every registered receiver whose filter has its action, on the UI queue.</summary>
        public void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (Receivers)
            {
                // Matching looks only at the action and only at receivers registered through this
                // stub, while Android's intent filters also weigh categories, data and type.
                targets = Receivers.Where(x => x.Value.HasAction(intent.Action)).Select(x => x.Key).ToList();
            }

            foreach (var receiver in targets)
            {
                Application.PostToUi(() => receiver.OnReceive(this, intent));
            }
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        public void AddAction(string action) => _actions.Add(action);

        public bool HasAction(string action) => _actions.Contains(action);
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException()
        {
        }

        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public class ComponentName : Java.Lang.Object, IParcelable
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public ComponentName(Context context, Type type) : this(context?.PackageName ?? Application.HostPackageName, type.FullName)
        {
        }

        public ComponentName(Context context, string className) : this(context?.PackageName ?? Application.HostPackageName, className)
        {
        }

        public string PackageName { get; }

        public string ClassName { get; }

        public override bool Equals(object obj)
        {
            return obj is ComponentName other && other.PackageName == PackageName && other.ClassName == ClassName;
        }

        public override int GetHashCode()
        {
            return (PackageName + "/" + ClassName).GetHashCode();
        }

        public override string ToString()
        {
            return "ComponentInfo{" + PackageName + "/" + ClassName + "}";
        }
    }

    public class ClipData : Java.Lang.Object, IParcelable
    {
        private ClipData(string label, string text)
        {
            Label = label;
            Text = text;
        }

        public string Label { get; }

        public string Text { get; }

        public static ClipData NewPlainText(string label, string text)
        {
            return new ClipData(label, text);
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public interface IDialogInterface
    {
        void Dismiss();
        void Cancel();
    }

    /// <summary>An intent: action, data, type, flags, categories, component and extras.</summary>
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private readonly List<string> _categories = new List<string>();
        private Bundle _extras;
        private Type _activityType;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context context, Type type)
        {
            SetClass(context, type);
        }

        public Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Type = other.Type;
            Flags = other.Flags;
            Component = other.Component;
            ClipData = other.ClipData;
            _activityType = other._activityType;
            _categories.AddRange(other._categories);
            _extras = other._extras == null ? null : new Bundle(other._extras);
        }

        public string Action { get; set; }

        public Uri Data { get; set; }

        public string Type { get; set; }

        public ActivityFlags Flags { get; set; }

        public ComponentName Component { get; set; }

        public ClipData ClipData { get; set; }

        public ICollection<string> Categories => _categories.Count == 0 ? null : _categories.ToList();

        /// <summary>A copy of the extras, null when there are none.</summary>
        public Bundle Extras => _extras == null ? null : new Bundle(_extras);

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            Data = null;
            return this;
        }

        public Intent SetDataAndType(Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            _categories.Add(category);
            return this;
        }

        public bool HasCategory(string category) => _categories.Contains(category);

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            _activityType = null;
            return this;
        }

        public Intent SetClass(Context context, Type type)
        {
            Component = new ComponentName(context, type);
            _activityType = type;
            return this;
        }

        private Intent Put(string key, object value)
        {
            _extras ??= new Bundle();
            _extras.Put(key, value);
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, float value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);
        public Intent PutExtra(string name, Java.Lang.ICharSequence value) => Put(name, value);
        public Intent PutExtra(string name, Bundle value) => Put(name, value);

        public Intent PutExtras(Bundle extras)
        {
            _extras ??= new Bundle();
            _extras.PutAll(extras);
            return this;
        }

        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) => Put(name, new Java.Util.ArrayList(value));
        public Intent PutStringArrayListExtra(string name, IList<string> value) => Put(name, new Java.Util.ArrayList(value));

        public bool HasExtra(string name) => _extras != null && _extras.ContainsKey(name);
        public void RemoveExtra(string name) => _extras?.Remove(name);
        public string GetStringExtra(string name) => _extras?.GetString(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras == null ? defaultValue : _extras.GetBoolean(name, defaultValue);
        public int GetIntExtra(string name, int defaultValue) => _extras == null ? defaultValue : _extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => _extras == null ? defaultValue : _extras.GetLong(name, defaultValue);
        public string[] GetStringArrayExtra(string name) => _extras?.GetStringArray(name);
        public IParcelable GetParcelableExtra(string name) => _extras?.GetParcelable(name);
        public Java.Lang.ICharSequence GetCharSequenceExtra(string name) => _extras?.GetCharSequence(name);
        public IList<string> GetStringArrayListExtra(string name) => _extras?.GetStringArrayList(name);
        public IList<IParcelable> GetParcelableArrayListExtra(string name) => _extras?.GetParcelableArrayList(name);

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }

        /// <summary>The activity class of this app that the intent names, or null when it is meant for another app.</summary>
        internal Type ActivityType
        {
            get
            {
                if (_activityType != null)
                {
                    return _activityType;
                }

                if (Component == null || Component.PackageName != Application.HostPackageName)
                {
                    return null;
                }

                return AppDomain.CurrentDomain.GetAssemblies().Select(x => x.GetType(Component.ClassName)).FirstOrDefault(x => x != null);
            }
        }

        public override string ToString()
        {
            // This text leaves out categories, flags and extras, and it writes act= even for a
            // null action; Android's own text omits empty parts and shows flags and categories.
            return "Intent { act=" + Action + (Data != null ? " dat=" + Data : string.Empty) + (Type != null ? " typ=" + Type : string.Empty) +
                (Component != null ? " cmp=" + Component.PackageName + "/" + Component.ClassName : string.Empty) + " }";
        }
    }

    public interface ISharedPreferences
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    /// <summary>Preferences kept in shared_prefs/NAME.xml under the data root, in Android's map format.</summary>
    internal class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> Opened = new Dictionary<string, SharedPreferences>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly string _path;

        private SharedPreferences(string path)
        {
            _path = path;
            if (!System.IO.File.Exists(path))
            {
                return;
            }

            foreach (var element in XDocument.Load(path).Root.Elements())
            {
                var key = (string)element.Attribute("name");
                var text = (string)element.Attribute("value");
                _values[key] = element.Name.LocalName switch
                {
                    "boolean" => bool.Parse(text),
                    "int" => int.Parse(text, CultureInfo.InvariantCulture),
                    "long" => long.Parse(text, CultureInfo.InvariantCulture),
                    "float" => float.Parse(text, CultureInfo.InvariantCulture),
                    _ => element.Value
                };
            }
        }

        internal static SharedPreferences Get(string name)
        {
            var path = Path.Combine(Application.Folder("shared_prefs"), name + ".xml");
            lock (Opened)
            {
                if (!Opened.TryGetValue(path, out var prefs))
                {
                    prefs = new SharedPreferences(path);
                    Opened[path] = prefs;
                }

                return prefs;
            }
        }

        public IDictionary<string, object> All
        {
            get
            {
                lock (_values)
                {
                    return new Dictionary<string, object>(_values);
                }
            }
        }

        public bool Contains(string key)
        {
            lock (_values)
            {
                return _values.ContainsKey(key);
            }
        }

        private T Read<T>(string key, T defValue)
        {
            lock (_values)
            {
                if (!_values.TryGetValue(key, out var value))
                {
                    return defValue;
                }

                if (value is T typed)
                {
                    return typed;
                }

                throw new InvalidCastException(key + " holds a " + value.GetType().Name + ", not a " + typeof(T).Name);
            }
        }

        public string GetString(string key, string defValue) => Read(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public long GetLong(string key, long defValue) => Read(key, defValue);
        public float GetFloat(string key, float defValue) => Read(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private void Save(Dictionary<string, object> changes, ICollection<string> removed, bool clear)
        {
            lock (_values)
            {
                if (clear)
                {
                    _values.Clear();
                }

                foreach (var key in removed)
                {
                    _values.Remove(key);
                }

                foreach (var pair in changes)
                {
                    _values[pair.Key] = pair.Value;
                }

                var root = new XElement("map", _values.Select(pair => pair.Value switch
                {
                    string s => new XElement("string", new XAttribute("name", pair.Key), s),
                    bool b => new XElement("boolean", new XAttribute("name", pair.Key), new XAttribute("value", b ? "true" : "false")),
                    int i => new XElement("int", new XAttribute("name", pair.Key), new XAttribute("value", i.ToString(CultureInfo.InvariantCulture))),
                    long l => new XElement("long", new XAttribute("name", pair.Key), new XAttribute("value", l.ToString(CultureInfo.InvariantCulture))),
                    float f => new XElement("float", new XAttribute("name", pair.Key), new XAttribute("value", f.ToString("R", CultureInfo.InvariantCulture))),
                    _ => null
                }));
                var tmp = _path + ".tmp";
                new XDocument(root).Save(tmp);
                System.IO.File.Move(tmp, _path, true);
            }
        }

        private class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _owner;
            private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            private readonly HashSet<string> _removed = new HashSet<string>();
            private bool _clear;

            public Editor(SharedPreferences owner)
            {
                _owner = owner;
            }

            private ISharedPreferencesEditor Put(string key, object value)
            {
                if (value == null)
                {
                    return Remove(key);
                }

                _changes[key] = value;
                _removed.Remove(key);
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key)
            {
                _changes.Remove(key);
                _removed.Add(key);
                return this;
            }

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            public bool Commit()
            {
                _owner.Save(_changes, _removed, _clear);
                _changes.Clear();
                _removed.Clear();
                _clear = false;
                // This always returns true, and a failed write shows up as an exception from Save,
                // while Android's commit returns false.
                return true;
            }

            /// <summary>
            /// This writes the file at once on the calling thread, while Android's apply updates
            /// memory at once and writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }

    /// <summary>Reads file:// uris, FileProvider content uris, shared-storage document uris and content registered by the host.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        private static readonly Dictionary<string, string> Registered = new Dictionary<string, string>();

        internal static ContentResolver Instance { get; } = new ContentResolver();

        /// <summary>Host hook: makes a content:// uri (as another app would hand over) stand for a real file.</summary>
        public static void RegisterContent(Uri uri, string path)
        {
            lock (Registered)
            {
                Registered[uri.ToString()] = path;
            }
        }

        /// <summary>The real file behind a uri and whether the provider shows it (column _data), or null.</summary>
        internal static string FileOf(Uri uri, out bool showsPath)
        {
            showsPath = false;
            if (uri == null)
            {
                return null;
            }

            if (uri.Scheme == "file")
            {
                showsPath = true;
                return uri.Path;
            }

            if (uri.Scheme != "content")
            {
                return null;
            }

            lock (Registered)
            {
                if (Registered.TryGetValue(uri.ToString(), out var path))
                {
                    return path;
                }
            }

            if (uri.Authority == "com.android.externalstorage.documents" && Android.Provider.DocumentsContract.IsDocumentUri(null, uri))
            {
                var parts = Android.Provider.DocumentsContract.GetDocumentId(uri).Split(new[] { ':' }, 2);
                showsPath = true;
                return parts[0] == "primary" && parts.Length == 2 ? Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, parts[1]) : null;
            }

            return AndroidX.Core.Content.FileProvider.GetFileForUri(uri)?.Path;
        }

        /// <summary>
        /// The selection, its arguments and the sort order are ignored, and every answer that is
        /// not null holds exactly one row.
        /// </summary>
        public ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var path = FileOf(uri, out var showsPath);
            if (path == null || uri.Scheme != "content")
            {
                return null;
            }

            var columns = new List<string> { Android.Provider.OpenableColumns.DisplayName, Android.Provider.OpenableColumns.Size };
            if (showsPath)
            {
                columns.Add(Android.Provider.MediaStore.MediaColumns.Data);
            }

            var names = projection == null ? columns.ToArray() : projection.Where(columns.Contains).ToArray();
            var info = new FileInfo(path);
            var row = names.Select(name => name == Android.Provider.OpenableColumns.DisplayName ? info.Name
                : name == Android.Provider.OpenableColumns.Size ? (object)(info.Exists ? info.Length : 0L) : path).ToArray();
            var cursor = new MatrixCursor(names);
            cursor.AddRow(row);
            return cursor;
        }

        public Stream OpenInputStream(Uri uri)
        {
            var path = FileOf(uri, out _);
            if (path == null)
            {
                throw new FileNotFoundException("No content provider: " + uri);
            }

            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        public Stream OpenOutputStream(Uri uri)
        {
            var path = FileOf(uri, out _);
            if (path == null)
            {
                throw new FileNotFoundException("No content provider: " + uri);
            }

            return new FileStream(path, FileMode.Create, FileAccess.Write);
        }

        public string GetType(Uri uri)
        {
            var path = FileOf(uri, out _);
            var extension = path == null ? null : Path.GetExtension(path).TrimStart('.');
            return string.IsNullOrEmpty(extension) ? null : Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
        }
    }

    public static class ContentUris
    {
        public static Uri WithAppendedId(Uri contentUri, long id)
        {
            return Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id.ToString(CultureInfo.InvariantCulture));
        }

        public static long ParseId(Uri contentUri)
        {
            // This gives -1 for a last segment that is not a number, while Android gives -1 only
            // for a missing segment and throws NumberFormatException otherwise.
            return long.TryParse(contentUri.LastPathSegment, out var id) ? id : -1;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 0x1,
        MetaData = 0x80,
        MatchDefaultOnly = 0x10000
    }

    [Flags]
    public enum ConfigChanges
    {
        Locale = 0x4,
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Sensor = 4,
        FullSensor = 10
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string Label { get; set; }
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string PackageName => ApplicationInfo?.PackageName;
        public ApplicationInfo ApplicationInfo { get; set; }
        internal string[] Actions { get; set; }

        public Android.Graphics.Drawables.Drawable LoadIcon(PackageManager pm) => new Android.Graphics.Drawables.Drawable { Name = Name };

        public string LoadLabel(PackageManager pm) => Label ?? ApplicationInfo?.Label;
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long LongVersionCode => VersionCode;
    }

    /// <summary>The app's own package (name and version read from its AndroidManifest.xml) and the outside apps the host says the phone has.</summary>
    public class PackageManager : Java.Lang.Object
    {
        private static readonly List<ActivityInfo> Outside = new List<ActivityInfo>();
        private static readonly XNamespace AndroidNamespace = "http://schemas.android.com/apk/res/android";
        private static readonly XElement Manifest = XDocument.Load(Res.Resources.Open("AndroidManifest.xml")).Root;

        internal static PackageManager Instance { get; } = new PackageManager();

        /// <summary>The package the app's manifest names.</summary>
        internal static string ManifestPackage => (string)Manifest.Attribute("package");

        public static string VersionName { get; set; } = (string)Manifest.Attribute(AndroidNamespace + "versionName");

        public static int VersionCode { get; set; } = (int)Manifest.Attribute(AndroidNamespace + "versionCode");

        /// <summary>The activity the launcher starts; when unset, the one marked [Activity(MainLauncher = true)].</summary>
        public static Type LauncherActivity { get; set; }

        /// <summary>Host hook: an outside app's activity that handles the given actions (all actions when none given).</summary>
        public static void AddOutsideActivity(string packageName, string activityName, string label, params string[] actions)
        {
            lock (Outside)
            {
                Outside.Add(new ActivityInfo
                {
                    Name = activityName,
                    Label = label,
                    Actions = actions,
                    ApplicationInfo = new ApplicationInfo { PackageName = packageName, Label = label }
                });
            }
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Only the app's own package is known here, so packages added through
            // AddOutsideActivity still throw, while Android finds any installed package the app
            // can see.
            if (packageName != Application.HostPackageName)
            {
                throw new NameNotFoundException(packageName);
            }

            return new PackageInfo { PackageName = packageName, VersionName = VersionName, VersionCode = VersionCode };
        }

        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            lock (Outside)
            {
                // This matches on the action alone, ignoring flags, data, type and categories, and
                // it never lists the app's own activities, which Android's query would include.
                return Outside.Where(x => x.Actions.Length == 0 || x.Actions.Contains(intent.Action))
                    .Select(x => new ResolveInfo { ActivityInfo = x }).ToList();
            }
        }

        public Android.Graphics.Drawables.Drawable GetApplicationIcon(ApplicationInfo info) => new Android.Graphics.Drawables.Drawable { Name = info.PackageName };

        public string GetApplicationLabel(ApplicationInfo info) => info.Label ?? info.PackageName;

        public Intent GetLaunchIntentForPackage(string packageName)
        {
            // Outside packages give null here, while Android builds a launch intent for any
            // installed app that has a launcher activity.
            if (packageName != Application.HostPackageName)
            {
                return null;
            }

            var type = LauncherActivity ?? AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic)
                .SelectMany(x => { try { return x.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .FirstOrDefault(x => x.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (type == null)
            {
                return null;
            }

            // Android's launch intent also carries the NewTask flag, but this one has no flags
            // set.
            return new Intent(Application.Context, type).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's resources: ids are the constants of its Resource class, layouts and values are embedded files (layout/NAME.xml, values/strings.xml, values/colors.xml).</summary>
    public class Resources : Java.Lang.Object
    {
        private static Dictionary<int, (string Type, string Name)> _names;
        private static Dictionary<string, int> _ids;

        /// <summary>
        /// Context.Resources hands out this same object, so it holds the app's own resources,
        /// unlike Android's Resources.getSystem, which holds only framework resources.
        /// </summary>
        public static Resources System { get; } = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        private static void EnsureTable()
        {
            if (_names != null)
            {
                return;
            }

            var names = new Dictionary<int, (string, string)>();
            var ids = new Dictionary<string, int>();
            foreach (var resource in typeof(Resources).Assembly.GetTypes().Where(x => x.Name == "Resource" && !x.IsNested))
            {
                foreach (var kind in resource.GetNestedTypes())
                {
                    var type = char.ToLowerInvariant(kind.Name[0]) + kind.Name.Substring(1);
                    foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(x => x.IsLiteral && x.FieldType == typeof(int)))
                    {
                        var id = (int)field.GetRawConstantValue();
                        names[id] = (type, field.Name);
                        ids[type + "/" + field.Name] = id;
                    }
                }
            }

            _ids = ids;
            _names = names;
        }

        /// <summary>The id of type/name, 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            EnsureTable();
            // The defPackage argument is ignored, and a name written as type/name or
            // package:type/name is not split apart as Android does.
            return _ids.TryGetValue(defType + "/" + name, out var id) ? id : 0;
        }

        public string GetResourceEntryName(int id)
        {
            return Entry(id).Name;
        }

        public string GetResourceTypeName(int id)
        {
            return Entry(id).Type;
        }

        private static (string Type, string Name) Entry(int id)
        {
            EnsureTable();
            if (!_names.TryGetValue(id, out var entry))
            {
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            }

            return entry;
        }

        /// <summary>The embedded resource file of the given path (layout/NAME.xml ...), or null.</summary>
        internal static Stream Open(string path)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream(path);
        }

        internal static XElement Layout(int id)
        {
            var entry = Entry(id);
            using (var stream = Open("layout/" + entry.Name + ".xml") ?? throw new NotFoundException("layout/" + entry.Name))
            {
                return XDocument.Load(stream).Root;
            }
        }

        private static string Value(string file, string element, string name)
        {
            using (var stream = Open("values/" + file))
            {
                var value = stream == null ? null : XDocument.Load(stream).Root.Elements(element).FirstOrDefault(x => (string)x.Attribute("name") == name);
                if (value == null)
                {
                    throw new NotFoundException(element + "/" + name);
                }

                return value.Value;
            }
        }

        public string GetString(int id)
        {
            // Only values/strings.xml is read, so locale or other qualified values folders, which
            // Android would pick by configuration, are never consulted.
            return Value("strings.xml", "string", Entry(id).Name);
        }

        public Android.Graphics.Color GetColor(int id)
        {
            return Android.Graphics.Color.ParseColor(Value("colors.xml", "color", Entry(id).Name));
        }
    }

    /// <summary>The app's assets: embedded files named assets/NAME, else files under the assets root.</summary>
    public class AssetManager : Java.Lang.Object
    {
        internal static AssetManager Instance { get; } = new AssetManager();

        public Stream Open(string fileName)
        {
            return Resources.Open("assets/" + fileName) ?? new FileStream(Path.Combine(Application.AssetsRoot, fileName), FileMode.Open, FileAccess.Read);
        }

        public string[] List(string path)
        {
            var folder = Path.Combine(Application.AssetsRoot, path ?? string.Empty);
            var prefix = "assets/" + (string.IsNullOrEmpty(path) ? string.Empty : path.TrimEnd('/') + "/");
            var embedded = typeof(Resources).Assembly.GetManifestResourceNames().Where(x => x.StartsWith(prefix)).Select(x => x.Substring(prefix.Length).Split('/')[0]);
            var files = Directory.Exists(folder) ? Directory.EnumerateFileSystemEntries(folder).Select(Path.GetFileName) : Enumerable.Empty<string>();
            return embedded.Concat(files).Distinct().ToArray();
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        int ColumnCount { get; }
        int Position { get; }
        bool IsClosed { get; }
        string[] GetColumnNames();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        long GetLong(int columnIndex);
        int GetInt(int columnIndex);
        bool MoveToFirst();
        bool MoveToNext();
        bool MoveToPosition(int position);
        void Close();
    }

    /// <summary>A cursor over rows held in memory.</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly List<object[]> _rows = new List<object[]>();

        public MatrixCursor(string[] columnNames)
        {
            _columns = columnNames;
            Position = -1;
        }

        public void AddRow(object[] columnValues) => _rows.Add(columnValues);

        public int Count => _rows.Count;
        public int ColumnCount => _columns.Length;
        public int Position { get; private set; }
        public bool IsClosed { get; private set; }
        public string[] GetColumnNames() => _columns.ToArray();
        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        private object Cell(int columnIndex)
        {
            if (Position < 0 || Position >= _rows.Count)
            {
                throw new IndexOutOfRangeException("Cursor position " + Position + " of " + _rows.Count);
            }

            return _rows[Position][columnIndex];
        }

        /// <summary>
        /// A null cell gives an empty string, because Convert.ToString does so, while Android's
        /// cursor gives null.
        /// </summary>
        public string GetString(int columnIndex) => Convert.ToString(Cell(columnIndex), CultureInfo.InvariantCulture);
        public long GetLong(int columnIndex) => Convert.ToInt64(Cell(columnIndex), CultureInfo.InvariantCulture);
        public int GetInt(int columnIndex) => Convert.ToInt32(Cell(columnIndex), CultureInfo.InvariantCulture);
        public bool MoveToFirst() => MoveToPosition(0);
        public bool MoveToNext() => MoveToPosition(Position + 1);

        public bool MoveToPosition(int position)
        {
            Position = Math.Max(-1, Math.Min(position, _rows.Count));
            return Position >= 0 && Position < _rows.Count;
        }

        public void Close() => IsClosed = true;

        protected override void Dispose(bool disposing) => Close();
    }

    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }

        public virtual void OnInvalidated()
        {
        }
    }
}

namespace Android.Provider
{
    public static class OpenableColumns
    {
        public const string DisplayName = "_display_name";
        public const string Size = "_size";
    }

    public static class MediaStore
    {
        public static class MediaColumns
        {
            public const string Data = "_data";
            public const string DisplayName = "_display_name";
            public const string Size = "_size";
            public const string MimeType = "mime_type";
        }

        public static class Images
        {
            public static class Media
            {
                public static Uri ExternalContentUri { get; } = Uri.Parse("content://media/external/images/media");
            }
        }

        public static class Video
        {
            public static class Media
            {
                public static Uri ExternalContentUri { get; } = Uri.Parse("content://media/external/video/media");
            }
        }

        public static class Audio
        {
            public static class Media
            {
                public static Uri ExternalContentUri { get; } = Uri.Parse("content://media/external/audio/media");
            }
        }
    }

    /// <summary>Document uris: content://AUTHORITY/document/ID (or .../tree/ID/document/ID).</summary>
    public static class DocumentsContract
    {
        public static bool IsDocumentUri(Context context, Uri uri)
        {
            var segments = uri?.PathSegments;
            // The context is ignored and any authority ending in .documents counts, while Android
            // checks that the authority belongs to an installed documents provider.
            return uri != null && uri.Scheme == "content" && uri.Authority != null && uri.Authority.EndsWith(".documents") &&
                ((segments.Count == 2 && segments[0] == "document") || (segments.Count == 4 && segments[0] == "tree" && segments[2] == "document"));
        }

        public static string GetDocumentId(Uri documentUri)
        {
            var segments = documentUri.PathSegments;
            var index = segments.IndexOf("document");
            if (index < 0 || index + 1 >= segments.Count)
            {
                throw new ArgumentException("Invalid document uri: " + documentUri);
            }

            return segments[index + 1];
        }
    }
}
