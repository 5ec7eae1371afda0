/*
 * Sends "CaptureSensorR" with no payload and expects an acknowledgement.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class CaptureRightAction : TcpActionAck
    {
	    public CaptureRightAction() : base("CaptureSensorR")
	    {
	    }
    }
}
