/*
 * Sends "CaptureSensorL" with no payload and expects an acknowledgement.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class CaptureLeftAction : TcpActionAck
    {
	    public CaptureLeftAction() : base("CaptureSensorL")
	    {
	    }
    }
}
