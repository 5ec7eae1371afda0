/*
 * Sends the "SARCoating" command with one byte, 1 when ARCoated is set and 0 otherwise, and
 * expects an acknowledgement.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Analysis
{
    internal class SetARCoatedAction : TcpActionAck
    {
	    public SetARCoatedAction()
			: base("SARCoating")
		{
		}

		public bool ARCoated { get; set; }

		protected override byte[] GetSendBytes()
	    {
		    return GetNameAndCommandBytes(new[] {(byte) (ARCoated ? 1 : 0)});
	    }
    }
}
