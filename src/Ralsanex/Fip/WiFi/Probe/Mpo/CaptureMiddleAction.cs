/*
 * Sends "CaptureSensorM" with no payload and expects an acknowledgement.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class CaptureMiddleAction : TcpActionAck
    {
	    public CaptureMiddleAction() : base("CaptureSensorM")
	    {
	    }
    }
}
