/*
 * Network connector that does nothing: it reports every descriptor as already connected, and
 * Connect always succeeds. Disconnect, cancel and UI-thread synchronization calls return without
 * any effect.
 */
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Api.Fip
{
    class DummyNetworkConnector : INetworkConnector
    {
        public bool IsConnected(FipDescriptor descriptor)
        {
            return true;
        }

        public bool Connect(FipDescriptor descriptor)
        {
            return true;
        }

        public void Disconnect(FipDescriptor descriptor)
        {
        }

        public void Disconnect(FipDescriptor descriptor, bool reconnectToPreviousNetwork)
        {
        }

        public void SynchronizeWithUiThread()
        {
        }

        public void CancelConnection(FipDescriptor descriptor)
        {
        }
    }
}
