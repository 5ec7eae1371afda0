/*
 * Flags for probe critical errors; bits combine, and zero means none.
 */
namespace Ralsanex.Fip.Device
{
    [System.Flags]
    public enum CriticalErrorCode
    {
        None = 0,
        MalfunctionTimeout = 1,
        MalfunctionChecksum = 2
    }
}
