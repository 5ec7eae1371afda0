/*
 * Single check whose bool result reports whether validation passed.
 */
namespace Ralsanex.Fip.WiFi
{
    public interface IWiFiPermission
    {
        bool Validate();
    }
}
