namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// Colors of the result image (ARGB).
    /// </summary>
    public class OverlayOptions
    {
        /// <summary>
        /// Empty rather than null by default. A setter may still put null.
        /// </summary>
        public uint[] ZoneColors { get; set; } = new uint[0];

        public uint PassColor { get; set; }

        public uint FailColor { get; set; }

        public float LineWidth { get; set; } = 2;
    }
}
