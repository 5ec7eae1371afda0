// Android host stand-in (plays the phone): lays out the app's folders, launches SplashActivity, shows the screen as text and takes typed lines.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Acr.UserDialogs;
using Android.Content;
using Android.OS;
using Environment = System.Environment;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidApplication = Android.App.Application;
using AndroidDialog = Android.App.AlertDialog;
using FormsApplication = Xamarin.Forms.Application;

namespace FipMobile.Host
{
    internal static class Program
    {
        private const string Commands = "commands: tap <text> | hold <row> | type <entry or slider> = <text> | switch <text> | back | answer <choice> [= <text>] | file <path> | sleep | resume | wait <seconds> | show | quit";
        private static readonly BlockingCollection<string> Input = new BlockingCollection<string>();
        private static readonly HashSet<ToastConfig> ToastsSeen = new HashSet<ToastConfig>();
        private static int _androidToastsSeen;
        private static int _outsideIntentsSeen;
        private static readonly HashSet<Android.App.OutsideIntent> Picked = new HashSet<Android.App.OutsideIntent>();
        private static readonly Dictionary<string, string> Apps = new Dictionary<string, string>();

        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project stubs/Host -- <folder>   (the phone's data folder, created if missing)");
                return 2;
            }

            var root = Path.GetFullPath(args[0]);
            foreach (var folder in new[] { "files", "cache", "shared_prefs", "sdcard" })
            {
                Directory.CreateDirectory(Path.Combine(root, folder));
            }

            AndroidApplication.SetDataRoot(root);
            AndroidApplication.PermissionAnswer = null;
            AddApp("com.example.mail", "Mail", Intent.ActionSend, Intent.ActionSendMultiple, Intent.ActionSendto);
            AddApp("com.example.files", "Files", Intent.ActionSend, Intent.ActionSendMultiple);
            SetDefault("FIPMOBILE_PHONE_POSITION", "45.50874,-73.55402");
            SetDefault("FIPMOBILE_SIMULATION", "1");
            SetDefault("FIPMOBILE_PROBE_ADDRESS", "127.0.0.1");
            var address = Environment.GetEnvironmentVariable("FIPMOBILE_PROBE_ADDRESS");
            if (address != "127.0.0.1" && address != "localhost")
            {
                Console.Error.WriteLine("FIPMOBILE_PROBE_ADDRESS is " + address + ": the phone stand-in only talks to a probe on this machine (127.0.0.1).");
                return 2;
            }

            Looper.PrepareMainLooper();
            MainLoop.Attach();
            MainLoop.UnhandledException += (sender, e) => Console.Error.WriteLine("!! the app threw: " + e);

            var splash = Type.GetType("FipMobile.Droid.SplashActivity, FipMobile");
            if (splash == null)
            {
                Console.Error.WriteLine("FipMobile.Droid.SplashActivity is not in the FipMobile build yet: there is no app to start.");
                return 1;
            }

            Console.Error.WriteLine("phone data: " + root + "   simulation: " + Environment.GetEnvironmentVariable("FIPMOBILE_SIMULATION")
                + "   position: " + Environment.GetEnvironmentVariable("FIPMOBILE_PHONE_POSITION"));
            Console.Error.WriteLine(Commands);
            Act(() => AndroidApplication.Context.StartActivity(new Intent(AndroidApplication.Context, splash) { Action = Intent.ActionMain }));
            var end = DateTime.UtcNow.AddSeconds(20);
            while (DateTime.UtcNow < end && (AndroidApplication.CurrentActivity?.GetType() == splash || (AndroidApplication.CurrentActivity != null && FormsApplication.Current?.VisiblePage == null)))
            {
                Pump(TimeSpan.FromMilliseconds(50));
            }

            Settle();
            Show();

            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    Input.Add(line);
                }

                Input.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            // Unlike a phone, whose main looper runs on its own, the Android and Forms queues here
            // run only when the host pumps them: every 20 ms while no typed line waits, in Settle
            // after each command, and for the seconds given to wait.
            while (true)
            {
                string line;
                while (!Input.TryTake(out line, 20))
                {
                    if (Input.IsCompleted)
                    {
                        return 0;
                    }

                    PumpOnce();
                }

                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                Console.WriteLine("> " + line);
                if (line == "quit" || line == "exit")
                {
                    return 0;
                }

                Act(() => Run(line));
                Settle();
                Show();
            }
        }

        private static void SetDefault(string name, string value)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)))
            {
                Environment.SetEnvironmentVariable(name, value);
            }
        }

        /// <summary>An app of the phone that takes the intents of the given actions (its activity is named after its package).</summary>
        private static void AddApp(string package, string label, params string[] actions)
        {
            Apps[package] = label;
            Android.Content.PM.PackageManager.AddOutsideActivity(package, package + ".Receive", label, actions);
        }

        /// <summary>Carries out one typed line.</summary>
        private static void Run(string line)
        {
            var space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            var items = Screen.Read(CurrentPage());
            switch (verb)
            {
                case "tap":
                    var tapped = Screen.Find(items, rest, x => x.Tap != null && x.Kind != "switch");
                    Do(tapped, "nothing to tap with \"" + rest + "\"", () => tapped.Tap());
                    break;
                case "hold":
                    var held = Screen.Find(items, rest, x => x.Hold != null);
                    Do(held, "no row to hold with \"" + rest + "\"", () => held.Hold());
                    break;
                case "type":
                    var (name, text) = Split(rest);
                    var entry = Screen.Find(items, name, x => x.Type != null);
                    Do(entry, "no entry named \"" + name + "\"", () => entry.Type(text ?? string.Empty));
                    break;
                case "switch":
                    var toggle = Screen.Find(items, rest, x => x.Kind == "switch");
                    Do(toggle, "no switch named \"" + rest + "\"", () => toggle.Tap());
                    break;
                case "back":
                    Back();
                    break;
                case "answer":
                    Answer(rest);
                    break;
                case "file":
                    HandFile(rest);
                    break;
                case "sleep":
                    AndroidApplication.ToBackground();
                    break;
                case "resume":
                    AndroidApplication.ToForeground();
                    break;
                case "wait":
                    double seconds;
                    // A number that does not parse in the invariant culture makes wait pump for 1
                    // second.
                    Pump(TimeSpan.FromSeconds(double.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds) ? seconds : 1));
                    break;
                case "show":
                    break;
                default:
                    Console.WriteLine("?? " + Commands);
                    break;
            }
        }

        private static void Do(ScreenItem item, string missing, Action action)
        {
            if (item == null)
            {
                Console.WriteLine("?? " + missing);
            }
            else
            {
                action();
            }
        }

        private static (string Name, string Text) Split(string text)
        {
            var equals = text.IndexOf('=');
            return equals < 0 ? (text.Trim(), null) : (text.Substring(0, equals).Trim(), text.Substring(equals + 1).Trim());
        }

        private static Page CurrentPage()
        {
            return AndroidApplication.CurrentActivity is FormsAppCompatActivity activity && activity.IsResumed ? FormsApplication.Current?.VisiblePage : null;
        }

        /// <summary>The back key: denies the permission asked, closes the open alert or dialog, else goes to the activity.</summary>
        private static void Back()
        {
            var request = AndroidApplication.PermissionRequests.FirstOrDefault();
            var alert = Page.PendingAlerts.LastOrDefault();
            var dialog = AndroidDialog.Showing.LastOrDefault();
            if (request != null)
            {
                request.Answer(false);
            }
            else if (alert != null)
            {
                alert.Answer(null);
            }
            else if (dialog != null)
            {
                dialog.Cancel();
            }
            else
            {
                AndroidApplication.CurrentActivity?.OnBackPressed();
            }
        }

        /// <summary>Presses the choice on the open popup that offers it, the latest first.</summary>
        private static void Answer(string text)
        {
            var (choice, typed) = Split(text);
            var popups = Popups();
            foreach (var popup in Enumerable.Reverse(popups))
            {
                var pressed = popup.Choices.FirstOrDefault(x => string.Equals(x, choice, StringComparison.OrdinalIgnoreCase))
                    ?? popup.Choices.FirstOrDefault(x => x.IndexOf(choice, StringComparison.OrdinalIgnoreCase) >= 0);
                if (pressed != null)
                {
                    popup.Press(pressed, typed);
                    return;
                }
            }

            Console.WriteLine(popups.Count == 0 ? "?? no popup is open" : "?? no open popup offers \"" + choice + "\"");
        }

        /// <summary>Hands the app a file as another app does: the pick of the file chooser the app opened, else a VIEW intent
        /// with a file uri, to the running Forms activity or one started for it.</summary>
        private static void HandFile(string path)
        {
            var full = Path.GetFullPath(path);
            if (!System.IO.File.Exists(full))
            {
                Console.WriteLine("?? no file " + full);
                return;
            }

            var uri = Android.Net.Uri.FromFile(new Java.IO.File(full));
            // Unlike a phone, no picker app opens. The host takes the latest chooser or
            // get-content request that the app sent with a request code of 0 or more, and answers
            // it at once with Ok and the file's uri. Each such request is answered at most once.
            var chooser = AndroidApplication.OutsideIntents.LastOrDefault(x => x.RequestCode >= 0 && !Picked.Contains(x)
                && (x.Intent.Action == Intent.ActionChooser || x.Intent.Action == Intent.ActionGetContent));
            if (chooser != null)
            {
                Picked.Add(chooser);
                chooser.Answer(Android.App.Result.Ok, new Intent { Data = uri });
                return;
            }

            var running = AndroidApplication.Activities.OfType<FormsAppCompatActivity>().LastOrDefault();
            if (running != null)
            {
                running.DeliverNewIntent(new Intent(Intent.ActionView, uri));
                return;
            }

            var main = Type.GetType("FipMobile.Droid.MainActivity, FipMobile");
            AndroidApplication.Context.StartActivity(new Intent(AndroidApplication.Context, main) { Action = Intent.ActionView, Data = uri });
        }

        /// <summary>The popups open now: Android dialogs (their rows, then their buttons), progress dialogs, the page alerts, then the
        /// system's permission request (the first one asked).</summary>
        private static List<(string Text, List<string> Choices, Action<string, string> Press)> Popups()
        {
            var popups = new List<(string Text, List<string> Choices, Action<string, string> Press)>();
            foreach (var dialog in AndroidDialog.Showing)
            {
                var buttons = dialog.Buttons;
                var rows = Enumerable.Range(0, dialog.Adapter?.Count ?? 0).Select(i => string.Join(" ", Texts(dialog.Adapter.GetView(i, null, null)))).ToList();
                popups.Add(Popup("dialog: " + dialog.Title + " — " + dialog.Message, rows.Concat(buttons.Values), (choice, typed) =>
                {
                    if (rows.Contains(choice))
                    {
                        dialog.ClickItem(rows.IndexOf(choice));
                    }
                    else
                    {
                        dialog.ClickButton(buttons.First(x => x.Value == choice).Key);
                    }
                }));
            }

            foreach (var progress in UserDialogs.OpenDialogs)
            {
                var choices = progress.CanCancel ? new[] { progress.CancelText ?? "Cancel" } : new string[0];
                var percent = progress.IsDeterministic ? " " + progress.PercentComplete + "%" : string.Empty;
                popups.Add(Popup("progress: " + progress.Title + percent, choices, (choice, typed) => progress.Cancel()));
            }

            foreach (var alert in Page.PendingAlerts)
            {
                var prompt = alert.Kind == PendingAlertKind.Prompt ? " (type: answer <choice> = <text>)" : string.Empty;
                popups.Add(Popup("alert: " + alert.Title + " — " + alert.Message + prompt, alert.Choices.ToList(), (choice, typed) => alert.Answer(choice, typed)));
            }

            foreach (var request in AndroidApplication.PermissionRequests.Take(1))
            {
                var app = request.Activity.GetType().GetCustomAttributes(typeof(Android.App.ActivityAttribute), true).OfType<Android.App.ActivityAttribute>().FirstOrDefault()?.Label ?? "the app";
                var names = string.Join(", ", request.Permissions.Select(x => x.Substring(x.LastIndexOf('.') + 1)));
                popups.Add(Popup("permission: Allow " + app + " to " + PermissionText(names) + "? (" + names + ")", new[] { "Allow", "Deny" }, (choice, typed) => request.Answer(choice == "Allow")));
            }

            return popups;
        }

        /// <summary>What the system's permission dialog says the app wants to do.</summary>
        private static string PermissionText(string names)
        {
            return names.Contains("LOCATION") ? "access this device's location"
                : names.Contains("STORAGE") ? "access photos, media, and files on your device"
                : names.Contains("CAMERA") ? "take pictures and record video"
                : "have " + names;
        }

        /// <summary>The texts of the text views in an Android view, in order.</summary>
        private static IEnumerable<string> Texts(Android.Views.View view)
        {
            if (view is Android.Widget.TextView text && !string.IsNullOrEmpty(text.Text))
            {
                yield return text.Text;
            }

            var group = view as Android.Views.ViewGroup;
            for (var i = 0; i < (group?.ChildCount ?? 0); i++)
            {
                foreach (var child in Texts(group.GetChildAt(i)))
                {
                    yield return child;
                }
            }
        }

        /// <summary>An intent that leaves the app: its action, data and type, and the subject and files it carries.</summary>
        private static string Describe(Intent intent)
        {
            var line = string.Join(" ", new[] { intent.Action, intent.Data?.ToString(), intent.Type }.Where(x => x != null));
            var subject = intent.GetStringExtra(Intent.ExtraSubject);
            if (subject != null)
            {
                line += "   subject: " + subject;
            }

            var streams = intent.GetParcelableArrayListExtra(Intent.ExtraStream) ?? new[] { intent.GetParcelableExtra(Intent.ExtraStream) }.Where(x => x != null).ToList();
            if (streams.Count > 0)
            {
                line += "   files: " + string.Join(", ", streams.OfType<Android.Net.Uri>().Select(x => AndroidX.Core.Content.FileProvider.GetFileForUri(x)?.Path ?? x.ToString()));
            }

            return line;
        }

        private static (string Text, List<string> Choices, Action<string, string> Press) Popup(string text, IEnumerable<string> choices, Action<string, string> press)
        {
            return (text, choices.Where(x => x != null).ToList(), press);
        }

        /// <summary>Prints the screen: the page, the open popups, and the toasts and outside intents since the last look.</summary>
        private static void Show()
        {
            var activity = AndroidApplication.CurrentActivity;
            var page = CurrentPage();
            if (activity == null)
            {
                Console.WriteLine("== (the app is closed) ==");
            }
            else if (page == null)
            {
                Console.WriteLine("== (" + activity.GetType().Name + (activity.IsResumed ? string.Empty : " in the background") + ") ==");
            }
            else
            {
                foreach (var item in Screen.Read(page))
                {
                    Console.WriteLine(item.Line);
                }
            }

            foreach (var popup in Popups())
            {
                Console.WriteLine("!! " + popup.Text + " [" + string.Join(" / ", popup.Choices) + "]");
            }

            // Unlike a phone, toasts are not shown for a time: the next Show prints each one once,
            // tracking UserDialogs toasts in a set and Android toasts by the count already
            // printed.
            foreach (var toast in UserDialogs.Toasts.Where(ToastsSeen.Add))
            {
                Console.WriteLine("~ toast: " + toast.Message);
            }

            var androidToasts = Android.Widget.Toast.Shown;
            foreach (var toast in androidToasts.Skip(_androidToastsSeen))
            {
                Console.WriteLine("~ toast: " + toast);
            }

            _androidToastsSeen = androidToasts.Count;
            var outside = AndroidApplication.OutsideIntents;
            foreach (var intent in outside.Skip(_outsideIntentsSeen))
            {
                var app = intent.Intent.Component == null ? null : Apps.GetValueOrDefault(intent.Intent.Component.PackageName);
                Console.WriteLine("-> to " + (app ?? "another app") + ": " + Describe(intent.Intent));
            }

            _outsideIntentsSeen = outside.Count;
            Console.Out.Flush();
        }

        private static void Act(Action action)
        {
            try
            {
                // Unlike a phone, where an exception the app leaves unhandled ends its process,
                // the host prints it and goes on with the next command.
                action();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("!! the app threw: " + e);
            }
        }

        /// <summary>Runs what waits on the Android and Forms UI queues; returns how many pieces ran.</summary>
        private static int PumpOnce()
        {
            var count = 0;
            Act(() => count += Looper.MainLooper.RunPending());
            Act(() => count += MainLoop.RunPending());
            return count;
        }

        private static void Pump(TimeSpan duration)
        {
            var end = DateTime.UtcNow + duration;
            do
            {
                if (PumpOnce() == 0)
                {
                    Thread.Sleep(10);
                }
            }
            while (DateTime.UtcNow < end);
        }

        /// <summary>Pumps until the queues stay empty for a moment (at most half a second, as live video keeps them busy and a user acts while it runs); longer work needs "wait".</summary>
        private static void Settle()
        {
            var end = DateTime.UtcNow.AddSeconds(0.5);
            var idleSince = DateTime.UtcNow;
            // The loop stops after 0.5 s, or once 250 ms pass with nothing run. Unlike on a phone,
            // work queued after that waits for the next pump.
            while (DateTime.UtcNow < end && DateTime.UtcNow - idleSince < TimeSpan.FromMilliseconds(250))
            {
                if (PumpOnce() > 0)
                {
                    idleSince = DateTime.UtcNow;
                }
                else
                {
                    Thread.Sleep(10);
                }
            }
        }
    }
}
