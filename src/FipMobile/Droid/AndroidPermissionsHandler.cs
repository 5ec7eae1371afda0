/*
 * Maps each application permission to Android runtime permissions, then checks them or asks for
 * them. ValidatePermission grants an application permission only when every mapped Android
 * permission is granted. RequestPermission answers true at once when that holds and false when the
 * container gives no main activity. Otherwise it starts the system request and returns null while
 * the answer is pending. The activity must then pass the result to OnRequestPermissionsResult,
 * which reports it through the base class's OnPermissionResult.
 */
using System.Linq;
using Android;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Ralsanex.Mvvm;

namespace FipMobile.Droid
{
    /// <summary>
    /// Checks and requests the Android permissions behind the application permissions.
    /// </summary>
    class AndroidPermissionsHandler : PermissionsHandler
    {
        private const int PermissionsRequestCode = 1;

        /// <summary>
        /// This hides the base Current; the constructor sets it, so it holds the last instance
        /// made.
        /// </summary>
        public static new AndroidPermissionsHandler Current { get; private set; }

        public AndroidPermissionsHandler()
        {
            Current = this;
        }

        protected override bool ValidatePermission(ApplicationPermission permission)
        {
            var context = Android.App.Application.Context;
            return GetAndroidPermissions(permission).All(p => ContextCompat.CheckSelfPermission(context, p) == Permission.Granted);
        }

        protected override bool? RequestPermission(ApplicationPermission permission, bool force)
        {
            if (ValidatePermission(permission))
            {
                return true;
            }

            var activity = FipApplicationAndroid.Current?.Container.Get<MainActivity>();
            if (activity == null)
            {
                return false;
            }

            ActivityCompat.RequestPermissions(activity, GetAndroidPermissions(permission), PermissionsRequestCode);
            return null;
        }

        /// <summary>
        /// Granted only when at least one result came back and every one is granted, so an empty
        /// array counts as refused.
        /// </summary>
        public void OnRequestPermissionsResult(Permission[] grantResults)
        {
            OnPermissionResult(grantResults.Length > 0 && grantResults.All(r => r == Permission.Granted));
        }

        private static string[] GetAndroidPermissions(ApplicationPermission permission)
        {
            switch (permission)
            {
                case ApplicationPermission.GeoLocation:
                    return new[] { Manifest.Permission.AccessFineLocation, Manifest.Permission.AccessCoarseLocation };
                case ApplicationPermission.ExternalStorage:
                    return new[] { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };
                case ApplicationPermission.ChangeNetwork:
                    return new[] { Manifest.Permission.ChangeWifiState };
                case ApplicationPermission.Camera:
                    return new[] { Manifest.Permission.Camera };
                // Permissions with no Android counterpart map to an empty array. All over an empty
                // array is true, so ValidatePermission grants them.
                default:
                    return new string[0];
            }
        }
    }
}
