/*
 * Queries the probe serial number. The command name is sent as is and a 10-byte reply is read; its
 * UTF-8 text, with trailing NULs removed, becomes ProbeSerial, which is empty after a reset or an
 * error.
 */
using System;
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Properties
{
    class GetSerialNumberAction : TcpAction
    {
        #region Properties - Overrides

        public override int ReceiveLenght => 10;

        #endregion

        #region Properties - Public

        public string ProbeSerial { get; private set; }

        #endregion

        #region Constructor

        public GetSerialNumberAction()
            : base("GSerial")
        { }

        #endregion

        #region Methods - Overrides

        public override void Reset()
        {
            base.Reset();
            ProbeSerial = String.Empty;
        }

        protected override void SubmitBuffer(byte[] receivedBytes, int receiveSize)
        {
            base.SubmitBuffer(receivedBytes, receiveSize);
            if (InError)
            {
                ProbeSerial = String.Empty;
                return;
            }
            // A short reply ended by two empty reads still yields the bytes received so far.
            ProbeSerial = GetString(receivedBytes, 0, receiveSize);
        }

        #endregion
    }
}
