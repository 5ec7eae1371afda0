/*
 * Full sensor image download sent with the command name "GetFullSensorL".
 */
namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class GetLeftMpoImageAction : GetMpoImageAction
    {
	    public GetLeftMpoImageAction() : base("GetFullSensorL")
	    {
	    }
    }
}
