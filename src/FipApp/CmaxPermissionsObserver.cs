/*
 * A permission observer whose result callback signals an AutoResetEvent, so a background thread
 * can block until the permission answer arrives. The static helpers request each permission in
 * turn through the shared PermissionsHandler and wait for its answer before asking for the next.
 * The waiting runs through RunNotOnUiThread, which keeps the blocking WaitOne calls off the UI
 * thread. The geolocation helper reports once after all answers. The storage helper reports each
 * grant result.
 */
using System;
using Ralsanex.Mvvm;
using System.Threading;

namespace FipApp
{
    class CmaxPermissionsObserver : PermissionObserver
    {
        private readonly AutoResetEvent _autoResetEvent;

        protected internal static int ChangeRequestChanged { get; set; }

        public CmaxPermissionsObserver(ApplicationPermission neededPermission) : base(neededPermission)
        {
            // Created unsignaled, so a wait blocks until OnPermissionResult sets it; as an
            // auto-reset event, each Set releases a single wait.
            _autoResetEvent = new AutoResetEvent(false);
        }

        public override void ShowPermissionReason()
        {
        }

        public override void OnPermissionResult(bool granted)
        {
            // The base runs before Set, so whatever it records is in place when the waiting thread
            // reads PermissionGranted.
            base.OnPermissionResult(granted);
            _autoResetEvent.Set();
        }

        private bool WaitPermissionGranted()
        {
            _autoResetEvent.WaitOne();
            // A missing result counts as not granted.
            return PermissionGranted.HasValue && PermissionGranted.Value;
        }

        public static void ValidatePermissionsForGeoLocation(Action onPermissionResult)
        {
            var permissions = new[]
            {
                ApplicationPermission.Location,
                ApplicationPermission.GeoLocation
            };
            TaskRunner.Current.RunNotOnUiThread(() =>
            {
                foreach (var permission in permissions)
                {
                    var observer = new CmaxPermissionsObserver(permission);
                    PermissionsHandler.Current.RequestPermission(observer, true);
                    observer._autoResetEvent.WaitOne();
                }

                // Runs after both permissions have been answered, whether or not they were
                // granted; it receives no result.
                onPermissionResult.Invoke();
                
            });
        }

        public static void ValidatePermissionsForExternalStorage(Action<bool> onPermissionResult)
        {
            var permissions = new[]
            {
                ApplicationPermission.ExternalDeviceStorageWrite
            };
            TaskRunner.Current.RunNotOnUiThread(async () =>
            {
                foreach (var permission in permissions)
                {
                    var observer = new CmaxPermissionsObserver(permission);
                    PermissionsHandler.Current.RequestPermission(observer, true);
                    // The callback runs once per permission with that permission's result, which
                    // is one call for this single-entry list.
                    onPermissionResult.Invoke(observer.WaitPermissionGranted());
                }

            });
        }

        public static bool ValidateGeoLocation()
        {
            var cmaxPermissionsObserver = new CmaxPermissionsObserver(ApplicationPermission.GeoLocation);
            // A direct check through the handler; it does not wait on the event.
            return PermissionsHandler.Current.ValidateObserverPermission(cmaxPermissionsObserver);
        }
    }
}
