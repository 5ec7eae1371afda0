/*
 * Stores a sample's malfunction code and maps it to a connection status by checking, in order, no
 * malfunction, the timeout bit, the checksum bit, any bit of DriverMalfunctionMask, and otherwise
 * Connected.
 */
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Api.Fip
{
  public static class FipSampleExtensions
  {
    const int DriverMalfunctionMask = 29113;

    /// <summary>
    /// Because timeout is tested first, a code carrying both the timeout and checksum bits yields
    /// Timeout, and a code with no recognised bit still reads Connected.
    /// </summary>
    public static void UpdateProbeStatus(this FipSample sample, MalfunctionCode malfunctionCode)
    {
      sample.Malfunction = (int)malfunctionCode;

      if (malfunctionCode == MalfunctionCode.None)
        sample.ConnectionStatus = FipConnectionStatus.Connected;
      else if ((malfunctionCode & MalfunctionCode.MalfunctionTimeout) != MalfunctionCode.None)
        sample.ConnectionStatus = FipConnectionStatus.Timeout;
      else if ((malfunctionCode & MalfunctionCode.MalfunctionChecksum) != MalfunctionCode.None)
        sample.ConnectionStatus = FipConnectionStatus.Lost;
      else if (((int)malfunctionCode & DriverMalfunctionMask) != 0)
        sample.ConnectionStatus = FipConnectionStatus.Driver;
      else
        sample.ConnectionStatus = FipConnectionStatus.Connected;
    }
  }
}
