// Stand-in for Mono.Android (Android.OS, Android.Runtime, Android.Util), written from the program's callers.
// Host hooks: Build.VERSION.SdkInt/Release, Build.Model/Manufacturer (the phone it plays), Looper.MainLooper (the UI queue:
// Looper.PrepareMainLooper() on the host's UI thread, then RunPending()/Loop()), Process.Killed (set by KillProcess).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Android.OS
{
    public interface IParcelable
    {
    }

    public interface IBinder
    {
    }

    /// <summary>A window token.</summary>
    public class Binder : Java.Lang.Object, IBinder
    {
    }

    /// <summary>A real key/value map.</summary>
    public class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            if (other != null)
            {
                foreach (var pair in other._values)
                {
                    _values[pair.Key] = pair.Value;
                }
            }
        }

        public int Size() => _values.Count;

        public bool IsEmpty => _values.Count == 0;

        public ICollection<string> KeySet() => _values.Keys.ToList();

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public void Remove(string key) => _values.Remove(key);

        public void Clear() => _values.Clear();

        public void PutAll(Bundle other)
        {
            foreach (var pair in other._values)
            {
                _values[pair.Key] = pair.Value;
            }
        }

        internal void Put(string key, object value) => _values[key] = value;

        public void PutString(string key, string value) => Put(key, value);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public void PutInt(string key, int value) => Put(key, value);
        public void PutLong(string key, long value) => Put(key, value);
        public void PutFloat(string key, float value) => Put(key, value);
        public void PutDouble(string key, double value) => Put(key, value);
        public void PutParcelable(string key, IParcelable value) => Put(key, value);
        public void PutBundle(string key, Bundle value) => Put(key, value);
        public void PutCharSequence(string key, Java.Lang.ICharSequence value) => Put(key, value);
        public void PutStringArray(string key, string[] value) => Put(key, value);
        public void PutStringArrayList(string key, IList<string> value) => Put(key, new Java.Util.ArrayList(value));
        public void PutParcelableArrayList(string key, IList<IParcelable> value) => Put(key, new Java.Util.ArrayList(value));

        public Java.Lang.Object Get(string key) => _values.TryGetValue(key, out var value) ? Java.Lang.Object.Wrap(value) : null;

        private T GetValue<T>(string key, T defaultValue) => _values.TryGetValue(key, out var value) && value is T t ? t : defaultValue;

        public string GetString(string key) => _values.TryGetValue(key, out var value) ? value as string : null;
        public string GetString(string key, string defaultValue) => GetString(key) ?? defaultValue;
        public bool GetBoolean(string key, bool defaultValue = false) => GetValue(key, defaultValue);
        public int GetInt(string key, int defaultValue = 0) => GetValue(key, defaultValue);
        public long GetLong(string key, long defaultValue = 0) => GetValue(key, defaultValue);
        public float GetFloat(string key, float defaultValue = 0) => GetValue(key, defaultValue);
        public double GetDouble(string key, double defaultValue = 0) => GetValue(key, defaultValue);
        public IParcelable GetParcelable(string key) => GetValue<IParcelable>(key, null);
        public Bundle GetBundle(string key) => GetValue<Bundle>(key, null);
        public Java.Lang.ICharSequence GetCharSequence(string key) => GetValue<Java.Lang.ICharSequence>(key, null);
        public string[] GetStringArray(string key) => GetValue<string[]>(key, null);
        public IList<string> GetStringArrayList(string key) => GetValue<Java.Util.ArrayList>(key, null)?.Values.Select(x => x?.ToString()).ToList();
        public IList<IParcelable> GetParcelableArrayList(string key) => GetValue<Java.Util.ArrayList>(key, null)?.Values.OfType<IParcelable>().ToList();
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33
    }

    /// <summary>The phone the host plays; every value can be set by the host.</summary>
    public static class Build
    {
        public static string Model { get; set; } = "Host";
        public static string Manufacturer { get; set; } = "FipMobile";
        public static string Brand { get; set; } = "FipMobile";
        public static string Device { get; set; } = "host";
        public static string Product { get; set; } = "host";
        public static string Serial { get; set; } = "unknown";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.R;
            public static string Release { get; set; } = "11";
        }
    }

    public static class Environment
    {
        public const string DirectoryDocuments = "Documents";
        public const string DirectoryDownloads = "Download";
        public const string DirectoryPictures = "Pictures";
        public const string MediaMounted = "mounted";

        /// <summary>The shared storage ("sdcard") under the data root.</summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Android.App.Application.Folder("sdcard"));

        /// <summary>
        /// Always mounted here. Android reports the storage's real state.
        /// </summary>
        public static string ExternalStorageState => MediaMounted;

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(Android.App.Application.Folder(System.IO.Path.Combine("sdcard", type ?? string.Empty)));
        }
    }

    /// <summary>The process: KillProcess only records that the app asked to end (the host decides what to do).</summary>
    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        public static bool Killed { get; private set; }

        public static event EventHandler KillRequested;

        /// <summary>
        /// The pid is ignored and nothing ends here, unlike Android, which kills the given process
        /// at once.
        /// </summary>
        public static void KillProcess(int pid)
        {
            Killed = true;
            KillRequested?.Invoke(null, EventArgs.Empty);
        }
    }

    /// <summary>A message queue. The main one runs on the host's UI thread: the host pumps it with RunPending or Loop.</summary>
    public class Looper : Java.Lang.Object
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        private Looper()
        {
        }

        public static Looper MainLooper { get; } = new Looper();

        public Thread Thread { get; private set; }

        /// <summary>
        /// Only the main looper exists here, so any other thread gets null, even where Android
        /// would give that thread its own looper.
        /// </summary>
        public static Looper MyLooper() => MainLooper.IsCurrentThread ? MainLooper : null;

        /// <summary>Makes the calling thread the UI thread.</summary>
        public static void PrepareMainLooper()
        {
            MainLooper.Thread = Thread.CurrentThread;
        }

        public bool IsCurrentThread => Thread == Thread.CurrentThread;

        public int PendingCount => _queue.Count;

        public void Post(Action action) => _queue.Add(action);

        /// <summary>Runs what is queued now (and what those actions queue); returns how many ran.</summary>
        public int RunPending()
        {
            var count = 0;
            while (_queue.TryTake(out var action))
            {
                action();
                count++;
            }

            return count;
        }

        /// <summary>Runs queued actions until the token is cancelled.</summary>
        public static void Loop(CancellationToken token)
        {
            if (MainLooper.Thread == null)
            {
                PrepareMainLooper();
            }

            try
            {
                foreach (var action in MainLooper._queue.GetConsumingEnumerable(token))
                {
                    action();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        /// <summary>
        /// Always the main looper here. Android's parameterless Handler uses the calling thread's
        /// looper and throws where that thread has none.
        /// </summary>
        public Handler() : this(Looper.MainLooper)
        {
        }

        public Handler(Looper looper)
        {
            _looper = looper ?? Looper.MainLooper;
        }

        public Looper Looper => _looper;

        public bool Post(Action action)
        {
            _looper.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            // Timed by a task rather than the queue, and it cannot be withdrawn, unlike Android's
            // PostDelayed, which RemoveCallbacks can cancel.
            System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => _looper.Post(action));
            return true;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Resource ids are the constants of the Resource class: nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector) : this(name)
        {
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
        public bool Conditional { get; set; }
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    /// <summary>The screen the host plays (Resources.System.DisplayMetrics); values can be set by the host.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 2.625f;
        public int DensityDpi { get; set; } = 420;
        public float ScaledDensity { get; set; } = 2.625f;
        public float Xdpi { get; set; } = 420f;
        public float Ydpi { get; set; } = 420f;
    }
}
