/*
 * Sends "GetFiberLinesAndPolarity" with no payload and expects an acknowledgement.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class GetFiberLinesAndPolarity : TcpActionAck
    {
        public GetFiberLinesAndPolarity() : base("GetFiberLinesAndPolarity")
        {
        }
    }
}
