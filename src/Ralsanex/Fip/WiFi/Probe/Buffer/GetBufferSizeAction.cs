/*
 * Asks the device for a buffer size with "GetSize" and reads the four-byte reply as an unsigned
 * integer in the platform's byte order.
 */
using System;
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Buffer
{
    internal class GetBufferSizeAction : TcpAction
    {
        public override int ReceiveLenght => 4;
	    public int BufferSize { get; private set; }

	    public GetBufferSizeAction()
			: base("GetSize")
		{
		}
		
        protected override void SubmitBuffer(byte[] receivedBytes, int receiveSize)
        {
            base.SubmitBuffer(receivedBytes, receiveSize);
	        // The cast is unchecked by default, so sizes above Int32.MaxValue become negative.
	        BufferSize = (Int32) BitConverter.ToUInt32(receivedBytes, 0);
        }
    }
}
