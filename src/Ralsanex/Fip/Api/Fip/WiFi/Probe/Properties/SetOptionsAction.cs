/*
 * Sends an options value to the probe and reads the acknowledgement. The value goes into the last
 * four bytes of a fourteen-character ASCII command, least significant byte first. Once at least
 * three reply bytes have arrived, the reply is checked for ACK, TRY or NAK.
 */
using System.Text;
using Ralsanex.Fip.WiFi.Tcp;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Fip.WiFi.Probe.Properties
{
    internal class SetOptionsAction : TcpActionAck
    {
        private int _ackedCommandSizeRemaining;

        public uint Options { get; set; }

        public SetOptionsAction() : base("SetOptions")
        {
        }

        protected override void DoProcess()
        {
            // Each processing run starts with no reply bytes counted.
            _ackedCommandSizeRemaining=-1;
            base.DoProcess();
        }

        protected override byte[] GetSendBytes()
        {
            // For example, Options 0x12345678 fills bytes 10 to 13 with 78 56 34 12.
            byte msb = (byte) (Options >> 8);
            byte msb2 = (byte) (Options >> 16);
            byte msb3 = (byte) (Options >> 24);
            // The four underscores only reserve space and are overwritten below.
            byte[] b = Encoding.ASCII.GetBytes("SetOptions____");
            b[b.Length - 4] = (byte) Options;
            b[b.Length - 3] = (byte) msb;
            b[b.Length - 2] = (byte) msb2;
            b[b.Length - 1] = (byte) msb3;
            return b;
        }

        protected override int BufferReceived(byte[] buffer, int bufferOffset, int byteRead)
        {
            _ackedCommandSizeRemaining = base.BufferReceived(buffer, bufferOffset, byteRead);
            // ReceiveLenght minus the remaining count is the number of reply bytes received. With
            // fewer than three, the reply is not classified yet and the base's remaining count is
            // passed back.
            if (ReceiveLenght - _ackedCommandSizeRemaining < 3) // receivedCommandNotEnough 
            {
                return _ackedCommandSizeRemaining;
            }
            if (IsBufferAck(buffer))
            {
                Ralsanex.Mvvm.Log.LogInfo(this, "Connect == ACK");
                return _ackedCommandSizeRemaining;
            }
            if (IsBufferTry(buffer))
            {
                Ralsanex.Mvvm.Log.LogInfo(this, "SetOptions command: TRY");
                // TRY, NAK and unrecognised replies all report zero bytes remaining; only an ACK
                // passes on the base's remaining count.
                return 0;
            }
            if (IsBufferNak(buffer))
            {
                return 0;
            }
            Ralsanex.Mvvm.Log.LogInfo(this, "SetOptions == None");
            return 0;
        }
    }
}
