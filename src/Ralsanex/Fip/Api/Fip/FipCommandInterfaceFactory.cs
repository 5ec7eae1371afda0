/*
 * Resolves a WiFi command interface from the container for Wifi-mode descriptors and returns null
 * for every other mode, which Connect reports as an invalid handle.
 */
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Fip
{
    internal class FipCommandInterfaceFactory : Factory
    {
        public FipCommandInterfaceFactory(IIoc kernel) : base(kernel) { }

        public FipCommandInterfaceBase CreateCommandInterface(ConnectParameters connectParameters)
        {
            if (connectParameters.Descriptor.Mode == FipMode.Wifi)
                return Kernel.Get<FipCommandInterfaceWiFi>();
            return null;
        }
    }
}
