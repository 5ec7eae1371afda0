/*
 * Sends "Heartbeat" expecting no reply bytes, with a 5-second send timeout, and is marked CanSkip.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Connect
{
    internal class HeartbeatAction : TcpAction
    {
	    public override int ReceiveLenght => 0;

        public HeartbeatAction()
			: base("Heartbeat")
		{
			this.SendTimeout = 5000;
			this.CanSkip = true;
		}
    }
}
