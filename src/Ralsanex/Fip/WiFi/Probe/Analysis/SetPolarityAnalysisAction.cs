/*
 * Builds the SPolEnable command, whose payload is one byte: 1 when PolarityAnalysis is true, 0
 * otherwise.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Analysis
{
    class SetPolarityAnalysisAction: TcpActionAck
    {
        public SetPolarityAnalysisAction():base("SPolEnable")
        {
        }

        public bool PolarityAnalysis { get; set; }

        protected override byte[] GetSendBytes()
        {
            // A single-byte payload is appended after the name and command bytes.
            return GetNameAndCommandBytes(new[] { PolarityAnalysis ? (byte)1 : (byte)0 });
        }
    }
}
