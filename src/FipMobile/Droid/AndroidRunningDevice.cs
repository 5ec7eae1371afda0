/*
 * Describes the Android device to the base RunningDevice: the platform, the OS, the Build serial
 * number, and the app version and build taken from DeviceInfoAndroid. It also kills its own
 * process when asked.
 */
using Android.OS;
using Ralsanex.Mvvm;

namespace FipMobile.Droid
{
    /// <summary>
    /// The Android phone or tablet the application runs on.
    /// </summary>
    class AndroidRunningDevice : RunningDevice
    {
        public AndroidRunningDevice()
            : base(new PlatformInfo
            {
                PlatformType = PlatformType.Android,
                OsVersion = PlatformOS.Android,
                SerialNumber = Build.Serial,
                ApplicationVersion = new Utilities.DeviceInfoAndroid().AppVersion(),
                ApplicationBuild = new Utilities.DeviceInfoAndroid().BuildVersion()
            })
        {
        }

        public override void KillApplication()
        {
            Process.KillProcess(Process.MyPid());
        }

        /// <summary>
        /// Because as is used, this returns null when the application context is not a T.
        /// </summary>
        public override T GetAppContext<T>()
        {
            return Android.App.Application.Context as T;
        }
    }
}
