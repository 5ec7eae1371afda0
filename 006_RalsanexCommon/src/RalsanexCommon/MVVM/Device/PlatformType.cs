/*
 * Platform kinds with explicit numeric values; IsFtb treats Win7 (2) through Win10Vm (7) as one
 * contiguous range.
 */
namespace Ralsanex.Mvvm {
    public enum PlatformType {
        Ios = 10,
        Android = 11,
        Win7 = 2,
        Win10 = 3,
        Pc = 4,
        Mac = 5,
        Win7Vm = 6,
        Win10Vm = 7
    }
}
