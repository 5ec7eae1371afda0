/*
 * Four processing states of the probe module, numbered 0 to 3.
 */
namespace Ralsanex.Fip.Device
{
    public enum ProcessingStatus
    {
        InactiveAndReady = 0,
        AcceptingConfigurationUpdates = 1,
        ModuleResponded = 2,
        ModuleResponseTimeExceed = 3
    }
}
