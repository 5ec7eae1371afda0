/*
 * Probe malfunction flags, which may combine; Ok is an alias of None.
 */
namespace Ralsanex.Fip.Device
{
    [System.Flags]
    public enum MalfunctionCode
    {
        None = 0,
        MalfunctionTimeout = 1,
        MalfunctionChecksum = 2,
        Ok = None
    }
}
