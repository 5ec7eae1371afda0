/*
 * Whether the probe is assembled: 0 means not, 1 means fully.
 */
namespace Ralsanex.Fip.Device
{
    public enum ProbeReadiness
    {
        NotAssembled = 0,
        FullyAssembled = 1
    }
}
