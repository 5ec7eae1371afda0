/*
 * Reads a device buffer with the "GetBuffer" command, expecting exactly the byte count given to
 * Reset(int), and keeps the received array and its size.
 */
using System;
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Buffer
{
    internal class GetBufferAction : TcpAction
    {
	    private int _bufferSize;

        public override int ReceiveLenght => _bufferSize;
	    public byte[] Buffer { get; private set; }
	    public int BufferSize { get; private set; }

	    public GetBufferAction()
			: base("GetBuffer")
		{
		}

		/// <summary>
		/// Call with the expected length before processing, since ReceiveLenght returns it;
		/// BufferSize keeps its old value until a reply arrives.
		/// </summary>
		internal void Reset(int bufferSize)
		{
			base.Reset();
			Buffer = null;
			this._bufferSize = bufferSize;
		}

        protected override void SubmitBuffer(byte[] receivedBytes, int receiveSize)
        {
            base.SubmitBuffer(receivedBytes, receiveSize);
	        this.Buffer = receivedBytes;
	        this.BufferSize = receiveSize;
        }
    }
}
