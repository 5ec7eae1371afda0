/*
 * Device makers a platform can report; PlatformInfo starts at Other.
 */
namespace Ralsanex.Mvvm {
    public enum PlatformManufacturer {
        Apple,
        Samsung,
        Rugged,
        Dell,
        Other
    }
}
