namespace Ralsanex.Mvvm {
    /// <summary>
    /// Main permission that the app needs (read and/or write)
    /// </summary>
    public enum ApplicationPermission
    {
        /// <summary>
        /// IsPermissionSet compares with plain equality, so values are never combined.
        /// </summary>
        AutoGranted,
        Storage,
        Location
    }
}
