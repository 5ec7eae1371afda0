#if ANDROID

using Ralsanex.Fip.Api.Fip.WiFi.Tcp;
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
	internal class SimulatedSocketProvider : SocketProviderBase
	{
	    private readonly bool _performDelays;

		private ISocket _commandSocket;
        private ISocket _liveVideoSocket;

        public SimulatedSocketProvider(SimulatedFipWifiAdapter simulatedFip, DelayMode delayMode)
        {
            _commandSocket = new SimulatedCommandSocket(simulatedFip);
            _liveVideoSocket = new SimulatedLiveVideoSocket(simulatedFip);

            _performDelays = delayMode == DelayMode.Normal;
        }

        public override void Sleep(int msec)
        {
            if (_performDelays)
                base.Sleep(msec);
        }

        internal override ISocket GetSocket(TcpAction action)
		{
            int port = action.EndPoint.Port;
            if (port == CommandEndPoint.Port)
                return _commandSocket;
            if (port == LiveVideoEndPoint.Port)
                return _liveVideoSocket;

            throw new System.Exception("Socket not found");
		}

        internal override void ReleaseSocket(ISocket socket, TcpAction action, bool inError)
		{
		}
	}
}
#endif
