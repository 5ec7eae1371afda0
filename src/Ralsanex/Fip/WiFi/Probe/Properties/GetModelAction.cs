/*
 * Queries the probe model by sending the command name and reading up to 20 bytes. The read stops
 * early as soon as an 8-byte reply matches the model pattern, and the text, with trailing NULs
 * removed, becomes ProbeModel.
 */
using System;
using System.Text.RegularExpressions;
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Properties
{
    class GetModelAction : TcpAction
    {
        static Regex regex = new Regex(@"FIP-\d{3}B", RegexOptions.Compiled);

        #region Constants

        const int ModelLength = 8;

        #endregion

        #region Properties - Overrides

        public override int ReceiveLenght => 20;

        #endregion

        #region Properties - Public

        public string ProbeModel { get; private set; }

        #endregion

        #region Constructor

        public GetModelAction() : base("GModel")
        { }

        #endregion

        #region Methods - Overrides

        public override void Reset()
        {
            base.Reset();
            // Cleared on reset so a failed query leaves no stale model.
            ProbeModel = String.Empty;
        }

        protected override int BufferReceived(byte[] buffer, int bufferOffset, int byteRead)
        {
            var bytesSoFar = bufferOffset + byteRead;
            // The check runs only when exactly 8 bytes are in. If they read as FIP-, three digits
            // and B, returning 0 ends the receive loop; otherwise the base asks for the rest, e.g.
            // 20 - 8 = 12.
            if (bytesSoFar == ModelLength)
            {
                string model = GetString(buffer, 0, bytesSoFar);
                if (regex.IsMatch(model))
                    return 0;
            }
            return base.BufferReceived(buffer, bufferOffset, byteRead);
        }

        protected override void SubmitBuffer(byte[] receivedBytes, int receiveSize)
        {
            base.SubmitBuffer(receivedBytes, receiveSize);
            if (InError)
            {
                ProbeModel = String.Empty;
                return;
            }
            // receiveSize is 8 after an early stop, or the full count read otherwise.
            ProbeModel = GetString(receivedBytes, 0, receiveSize);
        }
        #endregion
    }
}
