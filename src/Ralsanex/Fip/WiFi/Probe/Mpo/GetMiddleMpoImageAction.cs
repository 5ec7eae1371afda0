/*
 * Full sensor image download sent with the command name "GetFullSensorM".
 */
namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class GetMiddleMpoImageAction : GetMpoImageAction
    {
	    public GetMiddleMpoImageAction() : base("GetFullSensorM")
	    {
	    }
    }
}
