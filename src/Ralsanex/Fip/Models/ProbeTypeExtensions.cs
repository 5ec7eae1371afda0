namespace Ralsanex.Fip.Models
{
    public static class ProbeTypeExtensions
    {
        /// <summary>
        /// Probe type from a probe model name or a WiFi network name ("FIP-435B:12345"); Undefined when it names no WiFi probe.
        /// </summary>
        public static ProbeType GetProbeTypeFromName(this string name)
        {
            if (string.IsNullOrEmpty(name))
                return ProbeType.Undefined;

            // Only the text before the first colon counts, and case is ignored, so
            // "fip-435b:12345" gives FIP435B.
            var model = name.Split(':')[0].Trim().ToUpperInvariant();
            if (!model.StartsWith("FIP"))
                return ProbeType.Undefined;
            // Only the three B models are recognised. "FIP-410" gives Undefined.
            if (model.Contains("415B"))
                return ProbeType.FIP415B;
            if (model.Contains("425B"))
                return ProbeType.FIP425B;
            if (model.Contains("435B"))
                return ProbeType.FIP435B;
            return ProbeType.Undefined;
        }
    }
}
