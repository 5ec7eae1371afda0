/*
 * Narrow socket abstraction for setting options and for sending or receiving a buffer slice, given
 * by offset and size, with SocketFlags.
 */
using System.Net.Sockets;

namespace Ralsanex.Fip.Api.Fip.WiFi.Tcp
{
    internal interface ISocket
    {
        void SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, int optionValue);
        int Send(byte[] buffer, int offset, int size, SocketFlags socketFlags);
        int Receive(byte[] buffer, int offset, int size, SocketFlags socketFlags);
    }
}
