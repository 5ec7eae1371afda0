// Stand-in for the maker's native end-face analysis library (Ralsanex.Fip.SignalProcessing), written from the program's callers.
namespace Ralsanex.Fip.SignalProcessing
{
    /// <summary>
    /// Polarity of a multi-fiber connector as the native detection reports it.
    /// </summary>
    public enum NativePolarity : byte
    {
        Unknown = 0,
        TypeA = 1,
        TypeB = 2,
        TypeC = 3,
        TypeD = 4
    }
}
