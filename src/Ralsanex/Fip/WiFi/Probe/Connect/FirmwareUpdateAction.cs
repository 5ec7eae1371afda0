/*
 * Sends the "Update" command with no payload and expects an acknowledgement.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Connect
{
    internal class FirmwareUpdateAction : TcpActionAck
    {
	    public FirmwareUpdateAction()
			: base("Update")
		{
		}
    }
}
