/*
 * Status poll for sensor capture, where 10 means in progress and 11 complete.
 */
using Ralsanex.Fip.WiFi.Probe.Analysis;

namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class GetCaptureSensorStatusAction : GetImageStatusActionBase
    {
	    public GetCaptureSensorStatusAction()
			: base(10, 11)
		{
		}
    }
}
