namespace Ralsanex.Mvvm {
    /// <summary>
    /// Access permission handling
    /// </summary>
    public abstract class PermissionsHandler {
        /// <summary>
        /// The most recently constructed handler becomes Current.
        /// </summary>
        public static PermissionsHandler Current { get; private set; }
        /// <summary>
        /// Kept so a result arriving after an asynchronous request reaches the observer that asked.
        /// </summary>
        protected PermissionObserver CurrentObserver { get; private set; }

        protected PermissionsHandler() {
            Current = this;
        }

        public bool ValidateCurrentObserverPermission() {
            // Needs a prior RequestPermission; with no current observer, reading NeededPermission
            // throws.
            return ValidateObserverPermission(CurrentObserver);
        }

        public bool ValidateObserverPermission(PermissionObserver observer) {
            var granted = ValidatePermission(observer.NeededPermission);
            OnPermissionResult(observer, granted);
            return granted;
        }

        public void RequestPermission(PermissionObserver observer, bool force) {
            CurrentObserver = observer;
            bool? granted = RequestPermission(observer.NeededPermission, force);
            // Null means the answer comes later through OnPermissionResult(bool).
            if (granted!=null) {
                OnPermissionResult(granted.Value);
            }
        }

        protected bool IsPermissionSet(ApplicationPermission permissions, ApplicationPermission permissionToTest) {
            // Plain equality, so each value is tested as a single permission, not as flags.
            return permissions == permissionToTest;
        }

        protected void OnPermissionResult(bool granted) {
            // A result with no pending observer is dropped.
            if (CurrentObserver != null) {
                OnPermissionResult(CurrentObserver, granted);
            }
        }

        protected void OnPermissionResult(PermissionObserver observer, bool granted) {
            observer.OnPermissionResult(granted);
        }

        /// <summary>
        /// Checks the permission.
        /// </summary>
        /// <returns><c>true</c>, if the permission is authorized, <c>false</c> otherwise.</returns>
        protected abstract bool ValidatePermission(ApplicationPermission permission);

        /// <summary>
        /// Requests this application pemission.
        /// </summary>
        /// <param name="permission">Application permission.</param>
        /// <returns> if permission is already set, null if request permission was called, granted otherwise</returns>
        protected abstract bool? RequestPermission(ApplicationPermission permission, bool force);
    }
}
