/*
 * Operating systems a device can report; PlatformInfo starts at Win10.
 */
namespace Ralsanex.Mvvm {
    public enum PlatformOS {
        Android,
        Ios,
        Win7,
        Win10
    }
}
