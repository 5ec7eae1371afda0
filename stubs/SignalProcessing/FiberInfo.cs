// Stand-in for the maker's native end-face analysis library (Ralsanex.Fip.SignalProcessing), written from the program's callers.
namespace Ralsanex.Fip.SignalProcessing
{
    /// <summary>
    /// A fiber found by the native detection: its number and line in the connector, its position in its field and its continuity.
    /// </summary>
    public struct FiberInfo
    {
        public byte fiberNumber;
        public byte lineNumber;
        public ushort X;
        public ushort Y;
        public Field field;
        public Continuity continuity;
    }
}
