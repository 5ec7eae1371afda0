/*
 * Asks the probe to start streaming by sending the action name and expecting a three-byte
 * acknowledgement.
 */
using Ralsanex.Fip.WiFi.Tcp;
using Ralsanex.Fip.Api.Fip.WiFi.Probe;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.WiFi.Probe.Properties
{
    class StartStreamAction : TcpActionAck
    {
        public StartStreamAction() : base("StartStream")
        { }
    }
}
