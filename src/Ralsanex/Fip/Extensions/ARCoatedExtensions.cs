using FipStrings = Ralsanex.Fip.Resources.Properties.Fip.Resources;

namespace Ralsanex.Fip.Extensions
{
    /// <summary>
    /// Display of the anti-reflection coating setting of a test configuration.
    /// </summary>
    public static class ARCoatedExtensions
    {
        /// <summary>
        /// Gets "Yes" or "No" for whether the test configuration analyses an AR-coated end-face.
        /// </summary>
        public static string AsARCoatedString(this bool arCoated)
        {
            // The text comes from the resources, so it follows their localization.
            return arCoated ? FipStrings.Yes : FipStrings.No;
        }
    }
}
