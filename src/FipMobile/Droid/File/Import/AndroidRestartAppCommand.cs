/*
 * Restarts the app. It schedules the package's launch intent with the AlarmManager 100 ms in the
 * future and then kills the current process, so the alarm relaunches the app. A missing context,
 * package manager or launch intent makes it return without killing anything.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Device = Ralsanex.Mvvm.RunningDevice;

namespace FipMobile.Droid.File.Import
{
    internal class AndroidRestartAppCommand : Xamarin.Forms.Command
    {
        private const int RestartIntentId = 54365;

        public AndroidRestartAppCommand() : base(RestartApp)
        {
        }

        private static void RestartApp()
        {
            var appContext = Device.Current.GetAppContext<Context>();

            if (appContext == null)
            {
                return;
            }

            var packageManager = appContext.PackageManager;

            if (packageManager == null)
            {
                return;
            }

            var newIntent = packageManager.GetLaunchIntentForPackage(appContext.PackageName);

            if (newIntent == null)
            {
                return;
            }

            newIntent.AddFlags(ActivityFlags.ClearTop);

            // CancelCurrent replaces any pending restart intent that uses the same request code.
            var startupActivity = PendingIntent.GetActivity(appContext, RestartIntentId, newIntent, PendingIntentFlags.CancelCurrent);
            var manager = (AlarmManager)appContext.GetSystemService(Context.AlarmService);
            // The Rtc alarm type takes wall-clock milliseconds since the Unix epoch, hence UtcNow
            // converted to Unix time plus 100.
            manager.Set(AlarmType.Rtc, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 100, startupActivity);

            Device.Current.KillApplication();
        }
    }
}
