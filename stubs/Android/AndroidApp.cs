// Stand-in for Mono.Android (Android.App), written from the program's callers: the application context, activities with their
// lifecycle on a stack, results, permissions, dialogs, alarms, and the manifest attributes.
// Host hooks (a console host plays the phone through these):
//   Application.SetDataRoot(path)        the folder under which files/, cache/, shared_prefs/, sdcard/ live
//                                        (else the FIPMOBILE_DATA_ROOT environment variable, else a temp folder)
//   Application.SetAssetsRoot(path)      the folder of the app's assets (default DATAROOT/assets)
//   Application.PermissionAnswer         decides each runtime permission request (default: grant); when null, requests wait in
//                                        Application.PermissionRequests for the user's Answer. Grants are kept in DATAROOT/permissions
//   Application.ToBackground/ToForeground  the user leaves the app (home key, screen off) and comes back: the top activity's life cycle
//   Application.Activities / CurrentActivity / ActivityChanged   the activity stack
//   Application.OutsideIntents / OutsideIntentStarted            intents meant for other apps; Answer(...) returns a result
//   AlertDialog.Showing, Toast.Shown (Android.Widget), Android.OS.Looper.MainLooper (the UI queue)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }

    /// <summary>An intent that no activity of this app handles: it went to another app. Answer gives the requester its result.</summary>
    public class OutsideIntent
    {
        internal OutsideIntent(Intent intent, Activity caller, int requestCode)
        {
            Intent = intent;
            Caller = caller;
            RequestCode = requestCode;
        }

        public Intent Intent { get; }

        public Activity Caller { get; }

        public int RequestCode { get; }

        public void Answer(Result resultCode, Intent data)
        {
            if (Caller != null && RequestCode >= 0)
            {
                Application.PostToUi(() => Caller.PerformActivityResult(RequestCode, resultCode, data));
            }
        }
    }

    /// <summary>A runtime permission request the user has not answered yet (the system's dialog). Answer grants or denies all its permissions.</summary>
    public class PermissionRequest
    {
        internal PermissionRequest(Activity activity, string[] permissions, int requestCode)
        {
            Activity = activity;
            Permissions = permissions;
            RequestCode = requestCode;
        }

        public Activity Activity { get; }

        public string[] Permissions { get; }

        public int RequestCode { get; }

        public void Answer(bool granted)
        {
            lock (Application.Requests)
            {
                if (!Application.Requests.Remove(this))
                {
                    return;
                }
            }

            Activity.AnswerPermissions(Permissions, RequestCode, Permissions.Select(x => granted).ToArray());
        }
    }

    public class Application : Context
    {
        internal static readonly List<PermissionRequest> Requests = new List<PermissionRequest>();
        private static readonly object StackLock = new object();
        private static readonly List<Activity> Stack = new List<Activity>();
        private static readonly List<OutsideIntent> Outside = new List<OutsideIntent>();
        private static readonly HashSet<string> Granted = new HashSet<string>();
        private static string _dataRoot;
        private static string _assetsRoot;
        private static Context _context;

        public static string HostPackageName { get; set; } = Android.Content.PM.PackageManager.ManifestPackage;

        public static Context Context => _context ??= new Application();

        public static Func<string, bool> PermissionAnswer { get; set; } = permission => true;

        public static event EventHandler ActivityChanged;

        public static event EventHandler<OutsideIntent> OutsideIntentStarted;

        public static void SetDataRoot(string path)
        {
            _dataRoot = Path.GetFullPath(path);
        }

        public static void SetAssetsRoot(string path)
        {
            _assetsRoot = Path.GetFullPath(path);
        }

        public static string DataRoot => _dataRoot ??= Path.GetFullPath(System.Environment.GetEnvironmentVariable("FIPMOBILE_DATA_ROOT") ??
            Path.Combine(Path.GetTempPath(), "fipmobile-data"));

        public static string AssetsRoot => _assetsRoot ?? Path.Combine(DataRoot, "assets");

        /// <summary>The folder at the given path under the data root, created when missing.</summary>
        internal static string Folder(string relative)
        {
            var path = Path.Combine(DataRoot, relative);
            Directory.CreateDirectory(path);
            return path;
        }

        public static IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (StackLock)
                {
                    return Stack.ToList();
                }
            }
        }

        public static Activity CurrentActivity
        {
            get
            {
                lock (StackLock)
                {
                    return Stack.LastOrDefault();
                }
            }
        }

        public static IReadOnlyList<OutsideIntent> OutsideIntents
        {
            get
            {
                lock (Outside)
                {
                    return Outside.ToList();
                }
            }
        }

        public static IReadOnlyList<PermissionRequest> PermissionRequests
        {
            get
            {
                lock (Requests)
                {
                    return Requests.ToList();
                }
            }
        }

        public static void GrantPermission(string permission)
        {
            lock (Granted)
            {
                if (!IsGranted(permission) && Granted.Add(permission))
                {
                    File.WriteAllLines(Path.Combine(DataRoot, "permissions"), Granted);
                }
            }
        }

        /// <summary>Whether the permission is granted: the grants are kept on the phone from one run to the next.</summary>
        internal static bool IsGranted(string permission)
        {
            lock (Granted)
            {
                var saved = Path.Combine(DataRoot, "permissions");
                if (Granted.Count == 0 && File.Exists(saved))
                {
                    Granted.UnionWith(File.ReadAllLines(saved));
                }

                return Granted.Contains(permission);
            }
        }

        /// <summary>Host hook: the user leaves the app (home key, screen off): the top activity pauses and stops.</summary>
        public static void ToBackground()
        {
            var top = CurrentActivity;
            RunOnUi(() =>
            {
                top?.PerformPause();
                top?.PerformStop();
            });
        }

        /// <summary>Host hook: the user comes back to the app: the top activity restarts, starts and resumes.</summary>
        public static void ToForeground()
        {
            var top = CurrentActivity;
            RunOnUi(() =>
            {
                top?.PerformStart();
                top?.PerformResume();
            });
        }

        /// <summary>Runs the action on the UI queue (at once when no UI thread is set or this is it).</summary>
        internal static void RunOnUi(Action action)
        {
            var looper = Looper.MainLooper;
            if (looper.Thread == null || looper.IsCurrentThread)
            {
                action();
            }
            else
            {
                looper.Post(action);
            }
        }

        /// <summary>Queues the action on the UI queue (at once when no UI thread is set).</summary>
        internal static void PostToUi(Action action)
        {
            if (Looper.MainLooper.Thread == null)
            {
                action();
            }
            else
            {
                Looper.MainLooper.Post(action);
            }
        }

        internal static void Launch(Context from, Intent intent, int requestCode)
        {
            var caller = from as Activity;
            var type = intent.ActivityType;
            if (type == null)
            {
                var outside = new OutsideIntent(intent, caller, requestCode);
                lock (Outside)
                {
                    Outside.Add(outside);
                }

                OutsideIntentStarted?.Invoke(null, outside);
                return;
            }

            Activity previous;
            lock (StackLock)
            {
                // The found instance and every activity above it are finished and a new instance
                // is made, whatever the launch mode or SingleTop flag; on Android, ClearTop with
                // SingleTop keeps that instance and hands it the intent through OnNewIntent.
                if ((intent.Flags & ActivityFlags.ClearTop) != 0)
                {
                    var index = Stack.FindLastIndex(x => x.GetType() == type);
                    if (index >= 0)
                    {
                        foreach (var above in Stack.Skip(index).Reverse().ToList())
                        {
                            above.Finish();
                        }
                    }
                }

                previous = Stack.LastOrDefault();
            }

            previous?.PerformPause();
            // The new activity is created, started and resumed inside this call on the caller's
            // thread, whereas Android's StartActivity returns first and runs the new activity's
            // life cycle later on the main thread.
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            lock (StackLock)
            {
                Stack.Add(activity);
            }

            activity.PerformCreate();
            if (activity.IsFinishing)
            {
                previous?.PerformResume();
                Remove(activity);
                return;
            }

            activity.PerformStart();
            activity.PerformResume();
            previous?.PerformStop();
            ActivityChanged?.Invoke(null, EventArgs.Empty);
            // Only the intent's NoHistory flag is read here; an activity marked NoHistory through
            // ActivityAttribute stays on the stack, unlike Android, which also honours the
            // manifest entry.
            if (previous != null && (previous.Intent?.Flags & ActivityFlags.NoHistory) != 0)
            {
                previous.Finish();
            }
        }

        internal static void Finished(Activity activity)
        {
            bool wasTop;
            lock (StackLock)
            {
                if (!Stack.Contains(activity))
                {
                    return;
                }

                wasTop = Stack.LastOrDefault() == activity;
            }

            activity.PerformPause();
            if (wasTop)
            {
                Activity below;
                lock (StackLock)
                {
                    below = Stack.Count > 1 ? Stack[Stack.Count - 2] : null;
                }

                below?.PerformStart();
                below?.PerformResume();
            }

            activity.PerformStop();
            Remove(activity);
        }

        private static void Remove(Activity activity)
        {
            lock (StackLock)
            {
                Stack.Remove(activity);
            }

            activity.PerformDestroy();
            // When the caller is the activity below, Finished has already resumed it, so
            // OnActivityResult follows its OnResume here, while Android delivers the result just
            // before OnResume.
            if (activity.Caller != null && activity.RequestCode >= 0)
            {
                activity.Caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            }

            ActivityChanged?.Invoke(null, EventArgs.Empty);
        }
    }

    /// <summary>An activity: created by StartActivity from its intent's class, run through its lifecycle, kept on the stack.</summary>
    public class Activity : Context
    {
        private enum State
        {
            New,
            Created,
            Started,
            Resumed,
            Paused,
            Stopped,
            Destroyed
        }

        private State _state;
        private ActionMode _actionMode;

        public Intent Intent { get; set; }

        public Window Window { get; } = new Window();

        public IWindowManager WindowManager { get; } = new WindowManagerImpl();

        public Application Application => (Application)Application.Context;

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public View ContentView { get; private set; }

        public View CurrentFocus => Window.DecorView.FindFocus();

        public string Title { get; set; }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed => _state == State.Destroyed;

        public bool IsResumed => _state == State.Resumed;

        public ActionMode CurrentActionMode => _actionMode;

        internal Activity Caller { get; set; }

        internal int RequestCode { get; set; } = -1;

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        internal void PerformCreate()
        {
            OnCreate(null);
            _state = State.Created;
        }

        internal void PerformStart()
        {
            if (_state == State.Stopped)
            {
                OnRestart();
            }

            if (_state == State.Created || _state == State.Stopped)
            {
                OnStart();
                _state = State.Started;
            }
        }

        internal void PerformResume()
        {
            if (_state == State.Started || _state == State.Paused)
            {
                OnResume();
                _state = State.Resumed;
            }
        }

        internal void PerformPause()
        {
            if (_state == State.Resumed)
            {
                OnPause();
                _state = State.Paused;
            }
        }

        internal void PerformStop()
        {
            if (_state == State.Started || _state == State.Paused)
            {
                OnStop();
                _state = State.Stopped;
            }
        }

        internal void PerformDestroy()
        {
            if (_state != State.Destroyed)
            {
                OnDestroy();
                _state = State.Destroyed;
            }
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>Host hook: a new intent for this running activity (a file handed to the app).</summary>
        public void DeliverNewIntent(Intent intent)
        {
            Application.RunOnUi(() => OnNewIntent(intent));
        }

        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }

            IsFinishing = true;
            _actionMode?.Finish();
            if (_state != State.New)
            {
                Application.Finished(this);
            }
        }

        public void SetResult(Result resultCode)
        {
            SetResult(resultCode, null);
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public override void StartActivity(Intent intent)
        {
            Application.Launch(this, intent, -1);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Application.Launch(this, intent, requestCode);
        }

        public void StartActivityForResult(Type activityType, int requestCode)
        {
            StartActivityForResult(new Intent(this, activityType), requestCode);
        }

        public void RunOnUiThread(Action action)
        {
            Application.RunOnUi(action);
        }

        /// <summary>Asks Application.PermissionAnswer for each permission not granted yet, or, when it is null, leaves the request in
        /// Application.PermissionRequests for the user; the answer comes to OnRequestPermissionsResult on the UI queue.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            if (Application.PermissionAnswer == null && !permissions.All(Application.IsGranted))
            {
                lock (Application.Requests)
                {
                    Application.Requests.Add(new PermissionRequest(this, permissions, requestCode));
                }

                return;
            }

            AnswerPermissions(permissions, requestCode, permissions.Select(x => Application.IsGranted(x) || Application.PermissionAnswer(x)).ToArray());
        }

        internal void AnswerPermissions(string[] permissions, int requestCode, bool[] granted)
        {
            for (var i = 0; i < permissions.Length; i++)
            {
                if (granted[i])
                {
                    Application.GrantPermission(permissions[i]);
                }
            }

            Application.PostToUi(() => OnRequestPermissionsResult(requestCode, permissions, granted.Select(x => x ? Permission.Granted : Permission.Denied).ToArray()));
        }

        /// <summary>
        /// Always false in this stub; Android returns true after the user has denied the permission
        /// without choosing not to be asked again.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission)
        {
            return false;
        }

        public void SetContentView(int layoutResId)
        {
            SetContentView(LayoutInflater.Inflate(layoutResId, null));
        }

        public virtual void SetContentView(View view)
        {
            Window.DecorView.RemoveAllViews();
            Window.DecorView.AddView(view);
            ContentView = view;
        }

        public View FindViewById(int id)
        {
            return Window.DecorView.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return FindViewById(id) as T;
        }

        /// <summary>Starts an action mode (the contextual bar) with its menu; the host clicks its items through ActionMode.Click.</summary>
        public ActionMode StartActionMode(ActionMode.ICallback callback)
        {
            _actionMode?.Finish();
            var mode = new ActionMode(callback, () => _actionMode = null);
            if (!callback.OnCreateActionMode(mode, mode.Menu))
            {
                return null;
            }

            callback.OnPrepareActionMode(mode, mode.Menu);
            _actionMode = mode;
            return mode;
        }

        private class WindowManagerImpl : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }
    }

    /// <summary>A dialog: kept in AlertDialog.Showing while shown; the host clicks its buttons or items.</summary>
    public class AlertDialog : Java.Lang.Object, IDialogInterface
    {
        private static readonly List<AlertDialog> ShowingList = new List<AlertDialog>();
        private readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;

        protected AlertDialog(Context context)
        {
            Context = context;
        }

        public static IReadOnlyList<AlertDialog> Showing
        {
            get
            {
                lock (ShowingList)
                {
                    return ShowingList.ToList();
                }
            }
        }

        public Context Context { get; }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public View View { get; private set; }

        public Android.Widget.IListAdapter Adapter { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public bool CanceledOnTouchOutside { get; private set; } = true;

        public bool IsShowing { get; private set; }

        public IReadOnlyDictionary<int, string> Buttons => _buttons.ToDictionary(x => x.Key, x => x.Value.Text);

        private EventHandler<DialogClickEventArgs> _itemHandler;

        public event EventHandler DismissEvent;

        public event EventHandler CancelEvent;

        public void SetTitle(string title) => Title = title;

        public void SetMessage(string message) => Message = message;

        public void SetView(View view) => View = view;

        public void SetCancelable(bool cancelable) => Cancelable = cancelable;

        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonPositive, text, handler);

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => _buttons[whichButton] = (text, handler);

        public void Show()
        {
            IsShowing = true;
            lock (ShowingList)
            {
                ShowingList.Add(this);
            }
        }

        public void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }

            IsShowing = false;
            lock (ShowingList)
            {
                ShowingList.Remove(this);
            }

            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Cancel()
        {
            // Cancel does nothing when Cancelable is false here, whereas on Android that setting
            // only stops the back key from cancelling, and a Cancel call from code still cancels
            // and dismisses the dialog.
            if (!Cancelable)
            {
                return;
            }

            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        /// <summary>Host hook: taps a button (ButtonPositive, ButtonNegative, ButtonNeutral); the dialog closes.</summary>
        public void ClickButton(int whichButton)
        {
            if (_buttons.TryGetValue(whichButton, out var button))
            {
                button.Handler?.Invoke(this, new DialogClickEventArgs(whichButton));
            }

            Dismiss();
        }

        /// <summary>Host hook: taps the row of the adapter at the position; the dialog closes.</summary>
        public void ClickItem(int position)
        {
            _itemHandler?.Invoke(this, new DialogClickEventArgs(position));
            Dismiss();
        }

        public class Builder
        {
            private readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _dialog.Message = message;
                return this;
            }

            public Builder SetView(View view)
            {
                _dialog.View = view;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                _dialog.Cancelable = cancelable;
                return this;
            }

            public Builder SetAdapter(Android.Widget.IListAdapter adapter, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Adapter = adapter;
                _dialog._itemHandler = handler;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.SetButton(ButtonPositive, text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.SetButton(ButtonNegative, text, handler);
                return this;
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.SetButton(ButtonNeutral, text, handler);
                return this;
            }

            /// <summary>
            /// Create and Show hand back the builder's single dialog, so a second call gives the
            /// same object, while Android's builder makes a new dialog on each call.
            /// </summary>
            public AlertDialog Create() => _dialog;

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        NoCreate = 0x20000000,
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x8000000,
        Immutable = 0x4000000
    }

    public class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Context context, int requestCode, Intent intent)
        {
            Context = context;
            RequestCode = requestCode;
            Intent = intent;
        }

        public Context Context { get; }

        public int RequestCode { get; }

        public Intent Intent { get; }

        /// <summary>
        /// The flags are ignored and every call gives a new PendingIntent, so NoCreate never yields
        /// null and AlarmManager.Cancel matches only this same object, unlike Android, where an
        /// equal intent with the same request code refers to the earlier PendingIntent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, requestCode, intent);
        }

        /// <summary>Starts the activity the intent names.</summary>
        public void Send()
        {
            Context.StartActivity(Intent);
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3
    }

    /// <summary>Keeps the alarms set (the host may fire them, e.g. the restart after KillProcess).</summary>
    public class AlarmManager : Java.Lang.Object
    {
        private readonly List<(AlarmType Type, long TriggerAtMillis, PendingIntent Operation)> _alarms = new List<(AlarmType, long, PendingIntent)>();

        public IReadOnlyList<(AlarmType Type, long TriggerAtMillis, PendingIntent Operation)> Alarms
        {
            get
            {
                lock (_alarms)
                {
                    return _alarms.ToList();
                }
            }
        }

        /// <summary>
        /// The alarm is only recorded and nothing fires it at triggerAtMillis, unlike Android,
        /// which sends the PendingIntent then; setting an operation again adds a second entry,
        /// where Android replaces the earlier alarm.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            lock (_alarms)
            {
                _alarms.Add((type, triggerAtMillis, operation));
            }
        }

        public void Cancel(PendingIntent operation)
        {
            lock (_alarms)
            {
                _alarms.RemoveAll(x => x.Operation == operation);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AllowBackup { get; set; }
        public bool Debuggable { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataMimeType { get; set; }
        public string[] DataMimeTypes { get; set; }
        public string DataPathPattern { get; set; }
        public string[] DataPathPatterns { get; set; }
        public string Label { get; set; }
        public int Priority { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string Value { get; set; }
        public string Resource { get; set; }
    }
}

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ContentProviderAttribute : Attribute
    {
        public ContentProviderAttribute(string[] authorities)
        {
            Authorities = authorities;
        }

        public string[] Authorities { get; }
        public bool Exported { get; set; }
        public bool GrantUriPermissions { get; set; }
        public string Name { get; set; }
    }
}
