/*
 * Image status poll where status 1 means in progress and 2 means complete.
 */
namespace Ralsanex.Fip.WiFi.Probe.Analysis
{
    internal class GetImageStatusAction : GetImageStatusActionBase
    {
	    public GetImageStatusAction() : base(1, 2)
	    {
	    }
    }
}
