/*
 * Asks the probe for its source status with the GSourceStatus command and reads a one-byte reply.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.Api.Fip.WiFi.Probe.Analysis
{
    internal class GetSourceStatusAction : TcpAction
    {
        public override int ReceiveLenght
        {
            get { return 1; }
        }

        public GetSourceStatusAction()
            : base("GSourceStatus")
        {
        }

        public SourceStatus SourceStatus { get; private set; }

        protected override void SubmitBuffer(byte[] receivedBytes, int receiveSize)
        {
            // The byte is cast straight to the enum, so a value that matches no member is kept as
            // it is.
            SourceStatus = (SourceStatus)receivedBytes[0];
        }
    }
}
