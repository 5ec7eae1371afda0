/*
 * Plain settings record for one probe: four automatic-mode switches, a tip and a brightness level,
 * each read and written freely with no checks.
 */
namespace Ralsanex.Fip.Api.Serialization.Probes
{
  using Ralsanex.Fip.Models;
  using Ralsanex.Fip.Models.Fip;
  using Ralsanex.Fip.Models.Tests;

  /// <summary>
  /// Settings kept for one probe, found by its serial number (Probes.cfgcmax).
  /// </summary>
  public class ProbeInfo
  {
    #region Constructors

    /// <summary>
    /// Leaves the serial number null, every switch false and brightness at 0.
    /// </summary>
    public ProbeInfo()
    {
    }

    public ProbeInfo(string serialNumber)
    {
      SerialNumber = serialNumber;
    }

    #endregion

    #region Properties

    public string SerialNumber { get; set; }

    public bool AutoAnalysisEnabled { get; set; }

    public bool AutoCenterEnabled { get; set; }

    public bool AutoFocusEnabled { get; set; }

    public bool AutoCaptureEnabled { get; set; }

    public Tip Tip { get; set; }

    public int Brightness { get; set; }

    #endregion
  }
}
