// Stand-in for Mono.Android, written from the program's callers: the names of the Android permissions.
namespace Android
{
    public static class Manifest
    {
        /// <summary>
        /// Holds only six of Android's permission names.
        /// </summary>
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ChangeWifiState = "android.permission.CHANGE_WIFI_STATE";
            public const string Camera = "android.permission.CAMERA";
        }
    }
}
