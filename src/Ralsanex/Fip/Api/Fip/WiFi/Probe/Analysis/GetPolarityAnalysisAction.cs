/*
 * Asks the probe for its polarity-analysis setting with the GPolEnable command and reads a
 * one-byte reply.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.Api.Fip.WiFi.Probe.Analysis
{
    class GetPolarityAnalysisAction : TcpAction
    {
        public override int ReceiveLenght
        {
            get { return 1; }
        }

        public GetPolarityAnalysisAction()
            : base("GPolEnable")
        {
        }

        public bool PolarityAnalysis { get; set; }

        protected override void SubmitBuffer(byte[] receivedBytes, int receiveSize)
        {
            // Any nonzero byte counts as enabled; for example, 0x01 and 0xFF both give true.
            PolarityAnalysis = receivedBytes[0] != 0;
        }
    }
}
