/*
 * Represents one simulated WiFi probe from the simulation config as a descriptor. It connects
 * through the WiFi base class but over a simulated socket provider. Connecting marks the owning
 * enumerator dirty, which removes this descriptor from its list, and creates a new simulated
 * adapter behind the sockets; disconnecting drops that adapter. Analysis runs on the platform side
 * through a simulated analysis provider unless the analyzer is set to analyze in the probe.
 */
using Ralsanex.Fip.Api.Analyzer;
using Ralsanex.Fip.Api.Fip.WiFi.Tcp;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.WiFi;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
    internal class FipDescriptorWifiMock : FipDescriptorWiFiBase, IFipDescriptorMock
    {
        private readonly SimulationConfig.Fip _probeConfig;
        private readonly FipEnumeratorMock _enumeratorMock;

        public SimulatedFipWifiAdapter Simulator { get; private set; }

        public FipDescriptorWifiMock(SimulationConfig.Fip probeConfig, FipEnumeratorMock enumeratorMock, WiFiFirmwareValidatorBase firmwareValidator, INetworkConnector networkConnector)
            : base(probeConfig.SSID, firmwareValidator, networkConnector)
        {
            _probeConfig = probeConfig;
            _enumeratorMock = enumeratorMock;
            // The simulated link quality is fixed at 100.
            LinkQuality = 100;
        }

        public SimulationConfig.Fip SimulationConfig
        {
            get
            {
                return _probeConfig;
            }
        }

        public override FipConnectionStatus Connect(ConnectParameters connectParameters, ICommandProcessor commandProcessor)
        {
            // Removes this descriptor from the enumerator's list and forces the next GetFips call
            // to rebuild the list from the config.
            _enumeratorMock.SetDirty(this);
            // Each connection gets a new adapter, so no adapter state carries over from an earlier
            // connection.
            Simulator = new SimulatedFipWifiAdapter(_probeConfig);

            // The delay mode comes from the parent simulation config shared by all simulated
            // probes.
            var socketProvider = new SimulatedSocketProvider(Simulator, _probeConfig.ParentConfig.DelayMode);
            return Connect(connectParameters, commandProcessor, socketProvider);
        }

        public override void Disconnect(ICommandProcessor commandProcessor)
        {
            base.Disconnect(commandProcessor);
            // Cleared after the base disconnect, so Simulator is null whenever no connection is
            // open.
            Simulator = null;
        }

        public override bool IsSimulator
        {
            get
            {
                return true;
            }
        }

        public override AnalysisProviderBase AnalysisProvider
        {
            get
            {
                // Returns null when analysis runs in the probe, so no platform-side provider is
                // offered.
                if (AnalyzerApi.WifiAnalysisInProbe == false)
                {
                    return new Fip.WIN32.Simulator.SimulatedPlatformAnalysis(_probeConfig, null);
                }
                return null;
            }
        }
    }
}
