/*
 * Status poll for fibers, where 12 means in progress and 13 complete.
 */
using Ralsanex.Fip.WiFi.Probe.Analysis;


namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class GetFiberStatusAction : GetImageStatusActionBase
    {
	    public GetFiberStatusAction() : base(12, 13)
		{
		}
    }
}
