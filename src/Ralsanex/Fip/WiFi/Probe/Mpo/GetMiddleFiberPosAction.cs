/*
 * Fiber position request sent with the command name "GetFibersPosM".
 */
namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class GetMiddleFiberPosAction : GetFiberPosAction
    {
	    public GetMiddleFiberPosAction()
			: base("GetFibersPosM")
		{
		}
    }
}
