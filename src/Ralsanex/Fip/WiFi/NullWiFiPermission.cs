/*
 * Always passes validation: Validate returns true without checking anything.
 */
namespace Ralsanex.Fip.WiFi
{
    internal class NullWiFiPermission : IWiFiPermission
    {
        public bool Validate()
        {
            return true;
        }
    }
}
