/*
 * Sends the "AnalysisCP" command with no payload and expects an acknowledgement.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Analysis
{
    internal class StartAnalysisAction : TcpActionAck
    {
	    public StartAnalysisAction()
			: base("AnalysisCP")
		{
		}
    }
}
