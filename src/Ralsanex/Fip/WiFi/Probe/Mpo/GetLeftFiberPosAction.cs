/*
 * Fiber position request sent with the command name "GetFibersPosL".
 */
namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class GetLeftFiberPosAction : GetFiberPosAction
    {
	    public GetLeftFiberPosAction() : base("GetFibersPosL")
		{
		}
    }
}
