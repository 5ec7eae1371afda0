/*
 * Sends "Disconnect" and expects an acknowledgement; the action is marked CanSkip.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Connect
{
    internal class DisconnectAction : TcpActionAck
    {
	    public DisconnectAction() : base("Disconnect")
		{
			this.CanSkip = true;
		}
    }
}
