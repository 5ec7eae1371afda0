namespace Ralsanex.Fip.Api.Serialization.Probes
{
  using System.Collections.Generic;

  /// <summary>
  /// The settings of every probe used so far (Probes.cfgcmax).
  /// </summary>
  public class ProbeConfiguration
  {
    /// <summary>
    /// The list starts empty rather than null.
    /// </summary>
    public ProbeConfiguration()
    {
      ProbesList = new List<ProbeInfo>();
    }

    public List<ProbeInfo> ProbesList { get; set; }
  }
}
