/*
 * Supplies WiFi-mode simulated descriptors. Every descriptor it creates shares one firmware
 * validator taken from the API container and one mock network connector.
 */
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
    internal class FipEnumeratorWifiMock : FipEnumeratorMock
    {
        private WiFiFirmwareValidatorBase _fwValidator;
        private NetworkConnectorMock _nwConnector;

        public FipEnumeratorWifiMock(SimulationConfig simulationConfig) : base(FipMode.Wifi, simulationConfig)
        {
            _fwValidator = CmaxApi.Current.Container.Get<WiFiFirmwareValidatorBase>();
            _nwConnector = new NetworkConnectorMock();
        }

        protected override FipDescriptor GetFipDescriptor(SimulationConfig.Fip fip)
        {
            // Passes itself in so that a connecting descriptor can mark this enumerator dirty.
            return new FipDescriptorWifiMock(fip, this, _fwValidator, _nwConnector);
        }
    }
}
