/*
 * Sends the "TestConfig" command with no payload and expects an acknowledgement.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Analysis
{
    internal class TestConfigAction : TcpActionAck
	{
		public TestConfigAction()
			: base("TestConfig")
		{
		}
	}
}
