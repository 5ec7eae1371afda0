/*
 * Fiber position request sent with the command name "GetFibersPosR".
 */
namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class GetRightFiberPosAction : GetFiberPosAction
    {
        public GetRightFiberPosAction() : base("GetFibersPosR")
        {
        }
    }
}
