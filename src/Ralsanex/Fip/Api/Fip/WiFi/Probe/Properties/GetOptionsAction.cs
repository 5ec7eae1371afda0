/*
 * Reads the probe's option bits with the GetOptions command and decodes a four-byte reply as an
 * unsigned integer.
 */
using System;
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.Api.Fip.WiFi.Probe.Properties
{
    internal class GetOptionsAction : TcpAction
    {
        public override int ReceiveLenght
        {
            get { return sizeof (uint); }
        }

        public bool SupportAnalysis { get; private set; }
        public uint Options { get; private set; }

        public GetOptionsAction()
            : base("GetOptions")
        {
        }

        protected override void SubmitBuffer(byte[] receivedBytes, int receiveSize)
        {
            base.SubmitBuffer(receivedBytes, receiveSize);
            // Reset first, so an error or a reply of the wrong length leaves Options at zero
            // rather than at an earlier value.
            Options = 0;
            if (InError == false && receiveSize == sizeof (UInt32))
            {
                // BitConverter uses the machine's byte order; on a little-endian host, the bytes
                // 01 00 00 00 give 1.
                Options = BitConverter.ToUInt32(receivedBytes, 0);            
            }
        }
    }
}
