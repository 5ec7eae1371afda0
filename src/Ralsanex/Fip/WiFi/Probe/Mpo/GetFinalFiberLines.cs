/*
 * Sends "GetFinalFiberLines" with no payload and expects an acknowledgement.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class GetFinalFiberLines : TcpActionAck
	{
        public GetFinalFiberLines() : base("GetFinalFiberLines")
        {
        }
    }
}
