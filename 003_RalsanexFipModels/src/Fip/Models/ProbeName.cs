namespace Ralsanex.Fip.Models
{
  /// <summary>
  /// The model name a probe gives for itself (and shows in its Wi-Fi network name, "model:serial").
  /// </summary>
  public static class ProbeName
  {
    public static string AsString(ProbeType probeType)
    {
      switch (probeType)
      {
        case ProbeType.FIP415B:
          return "FIP-415B";
        case ProbeType.FIP425B:
          return "FIP-425B";
        case ProbeType.FIP435B:
          return "FIP-435B";
        default:
          return probeType.ToString();
      }
    }
  }
}
