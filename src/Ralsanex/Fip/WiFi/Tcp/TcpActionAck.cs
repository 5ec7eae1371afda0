/*
 * Expects a three-byte reply and classifies it against three fixed byte patterns, exposed as
 * IsAck, IsNak and IsTry. A short reply, or one matching none of them, marks the attempt in error,
 * so the base retries it unless the action can be skipped.
 */
using System.Net.Sockets;

namespace Ralsanex.Fip.WiFi.Tcp
{
    class TcpActionAck : TcpAction
    {
        #region Constants

        public const int AckLenght = 3;

        #endregion

        #region Properties - Overrides

        public override int ReceiveLenght => AckLenght;

        #endregion

        #region Properties - Virtual

        public virtual bool IsAck { get; private set; }

        public virtual bool IsNak { get; private set; }

        public virtual bool IsTry { get; private set; }

        #endregion

        #region Constructor

        public TcpActionAck(string name) : base(name) { }

        #endregion

        #region Methods - Overrides

        protected override void SubmitBuffer(byte[] receivedBytes, int receiveSize)
        {
            // All three flags are cleared, so a failed reply does not keep the previous result.
            if (receiveSize < AckLenght)
            {
                SetInError();
                IsAck = false;
                IsNak = false;
                IsTry = false;
            }
            else
            {
                var isAck = IsBufferAck(receivedBytes);
                var isNak = IsBufferNak(receivedBytes);
                var isTry = IsBufferTry(receivedBytes);

                // Any of the three patterns counts as a valid reply; callers read the flags to
                // tell them apart.
                if (!isAck && !isNak && !isTry)
                {
                    SetInError();
                }

                IsAck = isAck;
                IsNak = isNak;
                IsTry = isTry;
            }
            base.SubmitBuffer(receivedBytes, receiveSize);
        }

        #endregion

        #region Methods - Protected

        /// <summary>
        /// SubmitBuffer calls these only when at least three bytes arrived.
        /// </summary>
        protected bool IsBufferAck(byte[] buffer)
        {
            return buffer[0] == 65 && buffer[1] == 99 && buffer[2] == 107;
        }

        protected bool IsBufferNak(byte[] buffer)
        {
            return buffer[0] == 78 && buffer[1] == 97 && buffer[2] == 107;
        }

        protected bool IsBufferTry(byte[] buffer)
        {
            return buffer[0] == 84 && buffer[1] == 114 && buffer[2] == 121;
        }

        #endregion
    }
}
