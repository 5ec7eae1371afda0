/*
 * Bundles what one probe connection attempt needs. A new instance starts with status None and
 * automatic analysis on, and its descriptor is fixed once constructed.
 */
using System;

namespace Ralsanex.Fip.Models.Fip
{
  public class ConnectParameters
  {
    public ConnectParameters(FipDescriptor descriptor)
    {
      Descriptor = descriptor;
      ConnectionStatus = FipConnectionStatus.None;
      AutoAnalysis = true;
    }

    public FipDescriptor Descriptor { get; private set; }
    public ConnectFlags Flags { get; set; }
    public FipConnectionStatus ConnectionStatus { get; set; }
    public bool AutoAnalysis { get; set; }

    /// <summary>
    /// Each option is its own bit, so both can be set at once: a value of 3 skips both the minor
    /// software update and the firmware check.
    /// </summary>
    [Flags]
    public enum ConnectFlags
    {
      SkipMinorSoftwareUpdate = 1,
      SkipFirmwareCheck = 2
    }
  }
}
