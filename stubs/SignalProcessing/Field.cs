// Stand-in for the maker's native end-face analysis library (Ralsanex.Fip.SignalProcessing), written from the program's callers.
namespace Ralsanex.Fip.SignalProcessing
{
    /// <summary>
    /// Field (sensor) of a multi-fiber capture, numbered as the probe numbers its sensors (L = 0, R = 1, M = 2).
    /// The microscope field is the left section, the far field the middle one and the near field the right one.
    /// </summary>
    public enum Field : byte
    {
        Left = 0,
        Right = 1,
        Middle = 2,
        Microscopic = Left,
        Near = Right,
        Far = Middle
    }
}
