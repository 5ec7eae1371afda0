/*
 * Connection states and failure reasons of a probe, numbered 0 to 24, followed by aliases of three
 * of them.
 */
namespace Ralsanex.Fip.Models.Fip
{
    public enum FipConnectionStatus
    {
        None = 0,
        AttemptingConnection = 1,
        Connected = 2,
        Disconnected = 3,
        Cancelled = 4,
        ConnectionFailure = 5,
        ProbeConnectedBusy = 6,
        NoFip = 7,
        NoRespond = 8,
        Timeout = 9,
        Lost = 10,
        Driver = 11,
        AlreadyInUse = 12,
        DualMode = 13,
        ChinaLock = 14,
        CriticalError = 15,
        TemperatureTooHigh = 16,
        ProtectionViolation = 17,
        NetworkConnectionFailed = 18,
        NotSupported = 19,
        Incompatible = 20,
        UnKnown = 21,
        NeedsReconnection = 22,
        DatabaseConnectionError = 23,
        DistantDatabaseConnectionError = 24,
        /// <summary>
        /// Aliases share a value, so Ok, Ready, LivePhysicallyActive and ReadyToConnect all test
        /// equal to Connected (2), and a switch cannot list both an alias and its target.
        /// </summary>
        Connecting = AttemptingConnection,
        Ok = Connected,
        Ready = Connected,
        LivePhysicallyActive = Connected,
        ReadyToConnect = Connected,
        Failed = ConnectionFailure,
        ConnectionError = ConnectionFailure
    }
}
