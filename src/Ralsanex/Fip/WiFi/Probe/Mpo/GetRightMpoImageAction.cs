/*
 * Full sensor image download sent with the command name "GetFullSensorR".
 */
namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class GetRightMpoImageAction : GetMpoImageAction
    {
	    public GetRightMpoImageAction() : base("GetFullSensorR")
	    {
	    }
    }
}
