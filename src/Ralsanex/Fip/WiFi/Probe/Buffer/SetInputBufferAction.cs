/*
 * Uploads a whole byte array after the "SetBuffer" name, allowing up to 60 seconds for the
 * acknowledgement.
 */
using System;
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Buffer
{
    internal class SetInputBufferAction : TcpActionAck
    {
        private byte[] _buffer;

	    public SetInputBufferAction() : base("SetBuffer")
	    {
		    ReceiveTimeout = 60000;
        }

	    protected override byte[] GetSendBytes()
	    {
		    return GetNameAndCommandBytes(_buffer);
	    }

	    /// <summary>
	    /// Resets the action state before storing the array so the action can be reused for a new
	    /// upload.
	    /// </summary>
	    public void SetBuffer(byte[] buffer)
	    {
			base.Reset();
		    _buffer = buffer;
	    }
    }
}
