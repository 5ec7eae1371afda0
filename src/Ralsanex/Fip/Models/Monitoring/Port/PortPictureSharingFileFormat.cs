namespace Ralsanex.Fip.Models.Monitoring.Port
{
    /// <summary>
    /// File formats a measure can be shared in (the preferred one is kept in the user preferences).
    /// </summary>
    public static class PortPictureSharingFileFormat
    {
        /// <summary>
        /// These strings are the values kept in the preferences, so changing one no longer matches
        /// a preference saved with the old text.
        /// </summary>
        public const string CMax2FileFormat = "application/cmax2";
        public const string PngFileFormat = "image/png";
        public const string FullMfPngFileFormat = "full_mf_image/png";
    }
}
