/*
 * Base for objects that need one ApplicationPermission and track its outcome. RequestPermission
 * hands this observer to PermissionsHandler.Current. The result arrives through
 * OnPermissionResult, which may run during that call or later. This requires a PermissionsHandler
 * to have been constructed first.
 */
namespace Ralsanex.Mvvm {
    /// <summary>
    /// Write permission observer.
    /// </summary>
    public abstract class PermissionObserver : NotifierObject {
        public static readonly string PropertyPermissionGranted = "PermissionGranted";


        /// <summary>
        /// Null means no result has been reported yet.
        /// </summary>
        bool? _permissionGranted;

        protected PermissionObserver(ApplicationPermission neededPermission) {
            NeededPermission = neededPermission;
        }

        public ApplicationPermission NeededPermission { get; private set; }
        protected bool PermissionRequested { get; private set; }

        public bool? PermissionGranted {
            get { return _permissionGranted; }
            private set { ChangeProperty(PropertyPermissionGranted, value, ref _permissionGranted); }
        }

        public abstract void ShowPermissionReason();

        /// <summary>
        /// Requests the needed permission through the current permission handler.
        /// </summary>
        /// <param name="force"></param>
        protected void RequestPermission(bool force) {
            PermissionRequested = true;
            PermissionsHandler.Current.RequestPermission(this, force);
        }

        public virtual void OnPermissionResult(bool granted) {
            // The PermissionGranted change event fires only when the value differs from the stored
            // one.
            PermissionGranted = granted;
        }
    }
}
