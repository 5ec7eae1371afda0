/*
 * Platform, manufacturer and OS enums plus a contract describing the device the application runs
 * on. The contract exposes the device's identity and application version and build. It can also
 * end the application, request compaction and return a platform context object.
 */
namespace Ralsanex.Mvvm
{
    public enum PlatformType
    {
        Pc,
        Iqs600,
        Ftb1V2,
        Ftb2,
        Ftb2Pro,
        Ftb4,
        Ftb4Pro,
        Ftb500,
        Max700,
        Max800,
        Android,
        iOS,
        LTB1,
        LTB8,
        Win7,
        Win10,
        Win7Vm,
        Win10Vm,
        /// <summary>
        /// Shares iOS's value, so both names compare equal.
        /// </summary>
        Ios = iOS,
    }

    public enum PlatformManufacturer
    {
        DORLEREX,
        Samsung,
        Google,
        LG,
        Apple,
        Other
    }

    public enum PlatformOS
    {
        WinXP,
        Win7,
        Win8,
        Win10,
        WinCe7,
        Android,
        iOS
    }

    public interface IRunningDevice
    {
        PlatformType PlatformType { get; }
        PlatformManufacturer PlatformManufacturer { get; }
        PlatformOS OsVersion { get; }

        string SerialNumber { get; }
        string ApplicationVersion { get; }
        string ApplicationBuild { get; }

        void KillApplication();
        void ForceCompaction();
        /// <summary>
        /// T must be a reference type.
        /// </summary>
        T GetAppContext<T>() where T : class;
    }
}
