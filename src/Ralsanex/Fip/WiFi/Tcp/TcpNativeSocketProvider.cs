/*
 * Supplies TCP sockets to actions, keeping one open socket per channel and reusing it across
 * actions. GetSocket returns the cached socket after checking it is still connected, and otherwise
 * connects a new one with a bounded wait. ReleaseSocket closes and forgets the socket after an
 * error or a disconnect, or when the primary command socket has been held too long. Ping opens a
 * throwaway connection to test reachability, and actions see sockets only through the
 * SocketAdapter wrapper.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

using Ralsanex.Fip.WiFi.Core;
using Ralsanex.Fip.Api.Fip.WiFi.Tcp;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.WiFi.Tcp
{
    class TcpSocketProvider : SocketProviderBase
    {
        readonly Dictionary<TcpActionChannel, Socket> _sockets;
        /// <summary>
        /// Tick count when the current primary socket was opened by GetSocket's uncached path;
        /// reconnects made after the liveness check do not update it.
        /// </summary>
        int commandSocketTickCount;
        const int CommandSocketMaxTickCount = 5000;

        public TcpSocketProvider()
        {
            _sockets = new Dictionary<TcpActionChannel, Socket>();
        }

        internal override ISocket GetSocket(TcpAction action)
        {
            Socket socket = null;
            try
            {
                if (!_sockets.TryGetValue(action.Channel, out socket))
                {
                    socket = RestoreSocket(action);
                    if (socket == null) return null;
                    if (action.Channel == TcpActionChannel.Primary)
                    {
                        commandSocketTickCount = Environment.TickCount;
                    }
                }

                bool availability = false;
                // A socket that polls readable with no bytes available has been closed by the
                // peer.
                if (socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0)
                    availability = true;

                // A dead cached socket is closed and dropped, then replaced by a fresh connection,
                // which may be null.
                if (!socket.Connected || availability)
                {
                    ReleaseSocket(socket, action, availability, token: "DisconnectedByProbe");
                    socket = RestoreSocket(action);
                }
            }
            catch (Exception ex)
            {
                // Any error while checking falls back to a new connection.
                Log.LogException(this, ex);
                socket = RestoreSocket(action);
            }
            if (socket == null)
                return null;
            return new SocketAdapter(socket);
        }

        private Socket RestoreSocket(TcpAction action)
        {
            try
            {
                var tcpSocket = new Socket(action.EndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                tcpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontLinger, true);
                tcpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, false);

                var result = tcpSocket.BeginConnect(action.EndPoint, ConnectCallback, tcpSocket);
                // Skippable actions wait at most 2 s for the connection and others 10 s; a
                // timed-out wait shows up in the Connected check below.
                var timeout = action.CanSkip ? 2000 : 10000;
                result.AsyncWaitHandle.WaitOne(timeout, exitContext: true);

                if (tcpSocket.Connected)
                {
                    _sockets[action.Channel] = tcpSocket;
                    return tcpSocket;
                }
                else
                {
                    // The unconnected socket is closed and the channel entry removed.
                    ReleaseSocket(tcpSocket, action, false, token: "RestoreFailed");
                    return null;
                }
            }
            catch (SocketException ex)
            {
                Log.LogException(this, ex);
                return null;
            }
        }

        int counter = 0;
        private void ConnectCallback(IAsyncResult asyncResult)
        {
            try
            {
                counter++;
                var socket = (Socket)asyncResult.AsyncState;
                // EndConnect completes the asynchronous connect. A failed connect is logged here,
                // and RestoreSocket then sees the socket as not connected.
                socket.EndConnect(asyncResult);
                var remote = (IPEndPoint)socket.RemoteEndPoint;
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
            }
        }

        internal override void ReleaseSocket(ISocket socket, TcpAction action, bool inError)
        {
            // The cast requires a socket that came from this provider's GetSocket.
            ReleaseSocket(((SocketAdapter)socket).Socket, action, inError, "ISocket");
        }

        internal void ReleaseSocket(Socket socket, TcpAction action, bool inError, string token)
        {
            bool commandSocketForceClose = false;
            // Without a secondary channel, the primary socket is recycled after 5000 ms. If it was
            // opened at tick 100000 and released at 106000, the gap of 6000 forces a close, so the
            // next GetSocket reconnects.
            if (!SecondaryChannelEnable && action.Channel == TcpActionChannel.Primary)
            {
                commandSocketForceClose = Environment.TickCount - commandSocketTickCount > CommandSocketMaxTickCount;
            }
            if (inError || !socket.Connected || commandSocketForceClose)
            {
                try
                {
                    // The nested finally blocks close the socket and drop the channel entry even
                    // if Shutdown or Disconnect throws.
                    try
                    {
                        socket.Shutdown(SocketShutdown.Both);
                        socket.Disconnect(true);
                    }
                    finally
                    {
                        socket.Close();
                    }
                }
                finally
                {
                    _sockets.Remove(action.Channel);
                }
            }
        }

        internal override bool Ping(IPEndPoint endPoint, int timeout)
        {
            try
            {
                using (var socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
                {
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontLinger, false);
                    // Reachability is judged only by whether the connect finished within the
                    // timeout, and the socket is disposed either way.
                    socket.BeginConnect(endPoint, null, null).AsyncWaitHandle.WaitOne(timeout, exitContext: true);
                    return socket.Connected;
                }
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
                return false;
            }
        }

        /// <summary>
        /// Thin pass-through to a Socket, so actions depend only on ISocket; ReleaseSocket unwraps
        /// it through the Socket property.
        /// </summary>
        internal class SocketAdapter : ISocket
        {
            internal Socket Socket { get; private set; }

            public SocketAdapter(Socket realSocket)
            {
                Socket = realSocket;
            }
            public int Receive(byte[] buffer, int offset, int size, SocketFlags socketFlags)
            {
                return Socket.Receive(buffer, offset, size, socketFlags);
            }

            public int Send(byte[] buffer, int offset, int size, SocketFlags socketFlags)
            {
                return Socket.Send(buffer, offset, size, socketFlags);
            }

            public void SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, int optionValue)
            {
                Socket.SetSocketOption(optionLevel, optionName, optionValue);
            }
        }
    }
}
