#if ANDROID

using System.Net.Sockets;

using Ralsanex.Fip.Api.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
	internal abstract class SimulatedSocketBase : ISocket
	{
        protected readonly SimulatedFipWifiAdapter _simulatedFip;

        protected SimulatedSocketBase(SimulatedFipWifiAdapter simulatedFip)
		{
            _simulatedFip = simulatedFip;
		}

        public abstract int Receive(byte[] buffer, int offset, int size, SocketFlags socketFlags);
        public abstract int Send(byte[] buffer, int offset, int size, SocketFlags socketFlags);
        
        public void SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, int optionValue)
		{
		}
	}
}
#endif
