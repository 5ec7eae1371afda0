/*
 * Permission kinds an application can request, with two alternative names.
 */
namespace Ralsanex.Mvvm
{
    public enum ApplicationPermission
    {
        ExternalStorage = 0,
        GeoLocation = 1,
        ChangeNetwork = 2,
        Notification = 3,
        Bluetooth = 4,
        Camera = 5,
        Photo = 6,
        /// <summary>
        /// Shares GeoLocation's value 1, so the two names compare equal.
        /// </summary>
        Location = GeoLocation,
        /// <summary>
        /// Shares ExternalStorage's value 0, so the two names compare equal.
        /// </summary>
        ExternalDeviceStorageWrite = ExternalStorage,
    }
}
