/*
 * Sends the "Image" command with no payload and expects an acknowledgement.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Analysis
{
    internal class StartImageAction : TcpActionAck
    {
        public StartImageAction() : base("Image")
        {
        }
    }
}
