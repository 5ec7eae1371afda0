/*
 * Runs one request-reply exchange with the probe over TCP. DoProcess makes one or more attempts,
 * and each attempt takes a socket from SocketProviderBase.Current and sends GetSendBytes in full.
 * It then reads ReceiveLenght bytes into a shared buffer while BufferReceived decides how much is
 * left. The socket goes back to the provider with the error state, and only then are the bytes
 * passed to SubmitBuffer. Subclasses shape the exchange through those overrides, and any step can
 * call SetInError to fail the attempt.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ralsanex.Fip.WiFi.Core;
using Ralsanex.Fip.Api.Fip.WiFi.Tcp;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.WiFi.Tcp
{
    abstract class TcpAction : ActionBase
    {
        #region Fields

        /// <summary>
        /// Counts empty reads. Only Reset clears it, so after one empty read any later empty read
        /// in the same run ends the receive at once, even in a retry attempt.
        /// </summary>
        int _retryReceive;

        #endregion

        #region Properties - Overridable

        /// <summary>
        /// Zero or less means the action only sends and never calls SubmitBuffer.
        /// </summary>
        public abstract int ReceiveLenght { get; }

        public virtual TcpActionChannel Channel => TcpActionChannel.Primary;

        #endregion

        #region Properties - Public

        public IPEndPoint EndPoint { get; protected set; }
        public int ReceiveTimeout { get; protected set; }
        public int SendTimeout { get; protected set; }
        public bool CanSkip { get; protected set; }
        public int RetryCount { get; protected set; }
        public bool SocketUnavailable { get; private set; }
        public string Name { get; protected set; }
        public bool InError { get; private set; }

        #endregion

        #region Constructor

        protected TcpAction(string name)
            : this(name, SocketProviderBase.CommandEndPoint)
        { }

        /// <summary>
        /// Send and receive timeouts default to 15 s each.
        /// </summary>
        protected TcpAction(string name, IPEndPoint endPoint)
        {
            Name = name;
            EndPoint = endPoint;
            ReceiveTimeout = 15000;
            SendTimeout = 15000;
            RetryCount = 10;
        }

        #endregion

        #region Methods - Overrides

        public override void Reset()
        {
            base.Reset();
            _retryReceive = 0;
        }

        protected override void DoProcess()
        {
            int retryCount = 0;
            // With CanSkip the loop runs once. Otherwise it makes up to three attempts, stopping
            // at the first that ends without error.
            var maxRetry = CanSkip ? 0 : 3;
            do
            {
                if (DoProcessInternal())
                    break;
                retryCount++;
            } while (retryCount < maxRetry);
            base.DoProcess();
        }

        protected virtual void SetInError()
        {
            // InError is cleared at the start of each attempt, so OnActionInError fires at most
            // once per attempt.
            if (InError)
            {
                return;
            }

            InError = true;

            OnActionInError();
        }

        protected virtual void OnActionInError()
        {

        }

        #endregion

        #region Properties - Private

        internal static readonly TcpBufferProvider BufferProvider = new TcpBufferProvider();
        /// <summary>
        /// Shared by all actions; each attempt takes the next number as its ActionId.
        /// </summary>
        static int globalActionId;

        public int ActionId { get; private set; }

        #endregion

        #region Methods - Private

        /// <summary>
        /// Returns true when the attempt ended without InError, read after SubmitBuffer has run.
        /// </summary>
        bool DoProcessInternal()
        {
            InError = false;
            SocketUnavailable = false;

            globalActionId++;
            ActionId = globalActionId;

            var submitted = false;

            // No socket gives an in-error attempt with SocketUnavailable set, and nothing is sent.
            var socket = SocketProviderBase.Current.GetSocket(this);
            if (socket == null)
            {
                NoSocketAvailable();
                return false;
            }

            int receivedByte = 0;
            var receivedBytes = default(byte[]);

            try
            {
                int offset = 0;
                var sendBytes = GetSendBytes();
                var size = sendBytes.Length;

                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, SendTimeout);
                // Send may accept fewer bytes than asked, so the loop continues from the new
                // offset. A send of zero bytes fails the attempt, and the finally block still
                // releases the socket.
                while (offset < size)
                {
                    var sentByteCount = socket.Send(sendBytes, offset, size - offset, SocketFlags.None);
                    if (sentByteCount <= 0)
                    {
                        CannotSendBytes();
                        return false;
                    }
                    offset += sentByteCount;
                    SendProgress(offset, size);
                }
                Log("TCP (send complete): ");
                // Send-only actions succeed here, and the finally block still runs.
                if (ReceiveLenght <= 0)
                    return true;

                // The buffer is reused for this action, or rotated for live video, so SubmitBuffer
                // must read it before the next exchange overwrites it.
                receivedBytes = BufferProvider.GetBuffer(this);
                receivedByte = 0;
                var length = ReceiveLenght;
                var lengthLeft = length;

                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, ReceiveTimeout);

                var loopCount = 0;
                do
                {
                    loopCount++;
                    // Each read appends at receivedByte and asks for at most lengthLeft bytes.
                    // With ReceiveLenght 15, reads of 10 then 5 leave 5 then 0 and end the loop
                    // with receivedByte 15. A result below 1 from BufferReceived also ends the
                    // loop, with fewer bytes.
                    var bytesRead = socket.Receive(receivedBytes, receivedByte, lengthLeft, SocketFlags.None);
                    lengthLeft = BufferReceived(receivedBytes, receivedByte, bytesRead);
                    // length only sizes progress reports; it grows when BufferReceived asks for
                    // more than first expected.
                    if (lengthLeft > length)
                    {
                        if (receivedBytes.Length >= lengthLeft)
                        {
                            length = lengthLeft;
                        }
                        else
                        {
                            length = lengthLeft;
                        }
                    }
                    receivedByte += bytesRead;
                    ReceiveProgress(receivedByte, length);
                } while (lengthLeft > 0);
                Log("TCP (receive complete): ");

                submitted = true;
            }
            catch (Exception ex)
            {
                // A receive timeout or a broken connection lands here: the attempt is marked in
                // error and nothing is submitted.
                Ralsanex.Mvvm.Log.LogException(this, new[] { "TCP (error): " + Name + Environment.NewLine + ex });
                SocketException(ex);
                SetInError();
            }
            finally
            {
                // The provider gets the error state so it can close a failed socket rather than
                // keep it for the next action.
                SocketProviderBase.Current.ReleaseSocket(socket, this, InError);
            }

            // SubmitBuffer runs after release and can still call SetInError, which fails this
            // attempt and lets DoProcess retry.
            if (submitted)
                SubmitBuffer(receivedBytes, receivedByte);

            return !InError;
        }

        protected virtual byte[] GetSendBytes()
        {
            return EncodeString(Name);
        }

        protected string GetString(byte[] buffer, int start, int length)
        {
            // Trailing NUL padding from fixed-length replies is removed.
            return Encoding.UTF8.GetString(buffer, start, length).TrimEnd('\0');
        }

        protected string UpdateCommand(string commandPrefix, byte[] command)
        {
            // The bytes are decoded as UTF-8 text and appended to the prefix.
            return string.Format("{0}{1}", commandPrefix, Encoding.UTF8.GetString(command, 0, command.Length));
        }

        protected byte[] EncodeString(string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }

        protected virtual void SubmitBuffer(byte[] receivedBytes, int receiveSize)
        { }

        protected virtual int BufferReceived(byte[] buffer, int bufferOffset, int byteRead)
        {
            // The first empty read waits 200 ms and asks for the same remainder again, while a
            // second returns -1 to stop the loop. Otherwise the result is ReceiveLenght minus
            // bytes held, e.g. 20 - (0 + 8) = 12.
            if (byteRead <= 0 && ReceiveLenght > 0)
            {
                if (_retryReceive > 0)
                    return -1;
                _retryReceive++;
                Thread.Sleep(200);
            }
            return ReceiveLenght - (bufferOffset + byteRead);
        }

        protected virtual void SocketException(Exception ex)
        {
            // After a socket error the endpoint is tested with a 1 s connect. If that fails too,
            // the socket is flagged unavailable and the attempt in error.
            if (!SocketProviderBase.Current.Ping(EndPoint, 1000))
                NoSocketAvailable();
        }

        protected virtual void CannotReceiveBytes()
        {
            Ralsanex.Mvvm.Log.LogInfo(this,
                String.Format("CannotReceiveBytes {0}", Name));
        }

        protected virtual void CannotSendBytes()
        {
            SetInError();
            Ralsanex.Mvvm.Log.LogInfo(this,
                String.Format("CannotSendBytes {0}", Name));
        }

        protected virtual void NoSocketAvailable()
        {
            Ralsanex.Mvvm.Log.LogInfo(this,
                String.Format("NoSocketAvailable {0}", Name));
            SocketUnavailable = true;
            SetInError();
        }

        protected byte[] GetNameAndCommandBytes(byte[] command)
        {
            // Name is encoded as ASCII here, unlike the UTF-8 used by the other helpers.
            var nameBytes = Encoding.ASCII.GetBytes(Name);
            var buffer = new byte[nameBytes.Length + command.Length];
            System.Buffer.BlockCopy(nameBytes, 0, buffer, 0, nameBytes.Length);
            System.Buffer.BlockCopy(command, 0, buffer, nameBytes.Length, command.Length);

            return buffer;
        }

        protected virtual void SendProgress(int progress, int size)
        { }

        protected virtual void ReceiveProgress(int progress, int size)
        { }

        protected virtual void Log(string action)
        {
            Ralsanex.Mvvm.Log.LogInfo(this, action + Name);
        }

        #endregion
    }
}
