// Stand-in for the maker's native end-face analysis library (Ralsanex.Fip.SignalProcessing), written from the program's callers.
namespace Ralsanex.Fip.SignalProcessing
{
    /// <summary>
    /// Continuity of a fiber as the native detection reports it.
    /// </summary>
    public enum Continuity : byte
    {
        Undefined = 0,
        Pass = 1,
        Fail = 2
    }
}
