namespace Ralsanex.Mvvm {
    /// <summary>
    /// Extension methods for platform types.
    /// </summary>
    public static class PlatformTypeExtensions {

        /// <summary>
        /// Returns true if a device platform is an FTB platform.
        /// </summary>
        public static bool IsFtb(this PlatformType platformType)
        {
            // Numeric range 2 to 7, Win7 through Win10Vm, which also includes Pc and Mac.
            return platformType >= PlatformType.Win7 && platformType <= PlatformType.Win10Vm;
        }

        /// <summary>
        /// Returns true if a device is a mobile platform: Android, iOS, Etc.
        /// </summary>
        public static bool IsMobile(this PlatformType platformType) {
            return platformType == PlatformType.Android || platformType == PlatformType.Ios;
        }

    }
}
