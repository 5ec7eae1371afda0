using Ralsanex.Fip.Device;

namespace Ralsanex.Fip.Extensions
{
    /// <summary>
    /// Probe values: magnification names and bytes of the probe protocol.
    /// </summary>
    public static class DeviceExtensions
    {
        /// <summary>
        /// Aliases fall into these cases; e.g. X200 gives "1x" and Polarity gives "MF". A value
        /// outside 0 to 3 shows its enum name.
        /// </summary>
        public static string AsString(this Magnification magnification)
        {
            switch (magnification)
            {
                case Magnification.X1: return "1x";
                case Magnification.Double: return "2x";
                case Magnification.Triple: return "3x";
                case Magnification.X3: return "MF";
                default: return magnification.ToString();
            }
        }

        /// <summary>
        /// A boolean as a protocol byte (1 for true, 0 for false).
        /// </summary>
        public static byte ToByte(this bool value)
        {
            return value ? (byte)1 : (byte)0;
        }
    }
}
