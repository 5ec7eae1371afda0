namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// Model names of the probes, as the probe gives them and as its WiFi network name starts.
    /// </summary>
    public static class ProbeName
    {
        public static string AsString(ProbeType probeType)
        {
            switch (probeType)
            {
                case ProbeType.FIP415B: return "FIP-415B";
                case ProbeType.FIP425B: return "FIP-425B";
                case ProbeType.FIP435B: return "FIP-435B";
                // Both types give the same model name, so that name cannot tell them apart.
                case ProbeType.FIP_24_12:
                case ProbeType.FIP_24_32: return "FIP-410";
                case ProbeType.FIP_25_36: return "FIP-420";
                case ProbeType.FIP_35_48: return "FIP-430";
                // Undefined gives an empty string. Any other unlisted type gives its enum name,
                // for example "LF".
                case ProbeType.Undefined: return string.Empty;
                default: return probeType.ToString();
            }
        }
    }
}
