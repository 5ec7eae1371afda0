/*
 * Full-size image download sent with the command name "GetSourceImage".
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class GetSourceImageAction : GetMpoImageAction
    {
	    public GetSourceImageAction()
			: base("GetSourceImage")
		{
		}
    }
}
