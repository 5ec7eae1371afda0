#if ANDROID
using System.Net.Sockets;
using System.Text;

using Ralsanex.Fip.Api.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
	internal class SimulatedLiveVideoSocket : SimulatedSocketBase
	{
        public SimulatedLiveVideoSocket(SimulatedFipWifiAdapter simulatedFip)
			: base(simulatedFip)
		{
		}

        public override int Receive(byte[] buffer, int offset, int size, SocketFlags socketFlags)
		{
			// returns size of image
		    return _simulatedFip.GetImage(buffer);
		}

        public override int Send(byte[] buffer, int offset, int size, SocketFlags socketFlags)
		{
			// preparing the image based on command received
		    if (Encoding.UTF8.GetString(buffer, 0, 9).Equals("GET_IMAGE"))
	        {
	            _simulatedFip.PrepareImage();
				return size;
            }

			return 0;
        }
	}
}
#endif
