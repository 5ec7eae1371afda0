/*
 * Turns a probe connection mode into its display text, using the None text for any other mode.
 */
namespace Ralsanex.Fip.Models.Fip
{
  using Ralsanex.Fip.Resources.Properties.Fip;

  public static class FipModeExtensions
  {
    public static string AsString(this FipMode fipMode)
    {
      switch (fipMode)
      {
        case FipMode.Usb: return Resources.ProbeModeUsb;
        case FipMode.WiFi: return Resources.ProbeModeWiFi;
        default: return Resources.None;
      }
    }
  }
}
