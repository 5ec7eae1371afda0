/*
 * Sends the "SetSize" command with a buffer's length as four bytes in the platform's byte order,
 * e.g. 1000 as E8 03 00 00 on a little-endian host.
 */
using System;
using System.Text;
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Buffer
{
    internal class SetInputBufferSizeAction : TcpActionAck
    {
	    private int _bufferLength;

	    public SetInputBufferSizeAction()
			: base("SetSize")
		{
		}

	    protected override byte[] GetSendBytes()
	    {
		    return GetNameAndCommandBytes(BitConverter.GetBytes(_bufferLength));
	    }

	    /// <summary>
	    /// Only the array length is kept; this action never sends the array itself.
	    /// </summary>
	    public void SetBuffer(byte[] buffer)
	    {
		    _bufferLength = buffer.Length;
	    }
    }
}
