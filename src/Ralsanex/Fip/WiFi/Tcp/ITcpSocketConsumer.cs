/*
 * Lets a lock object for socket access be read or assigned.
 */
namespace Ralsanex.Fip.WiFi.Tcp
{
    internal interface ITcpSocketConsumer
    {
        object SocketLock { get; set; }
    }
}
