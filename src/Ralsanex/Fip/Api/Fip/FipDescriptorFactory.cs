using System.Collections.Generic;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Fip
{
    internal class FipDescriptorFactory : Factory
    {
        public FipDescriptorFactory(IIoc kernel)
            : base(kernel)
        {

        }

        /// <summary>
        /// Resolves the base descriptor type, handing the SSID to the kernel under the key "ssid";
        /// that key must match what the kernel binds it to.
        /// </summary>
        public FipDescriptorWiFiBase GetWiFiDescriptor(string ssid)
        {
            return Kernel.Get<FipDescriptorWiFiBase>("ssid", ssid);
        }

        /// <summary>
        /// Creates a fiber inspection probe descriptor using a wi-fi connection.
        /// </summary>
        /// <typeparam name="T">Any type inherited from FipDescriptorWiFiBase.</typeparam>
        /// <param name="arguments">Key value pairs passed to the kernel.</param>
        /// <returns>Any type inherited from FipDescriptorWiFiBase.</returns>
        public T GetWiFiDescriptor<T>(Dictionary<string, object> arguments) where T : FipDescriptorWiFiBase
        {
            return Kernel.Get<T>(arguments);
        }
    }
}
