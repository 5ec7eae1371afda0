using System;
using System.Linq;

namespace Ralsanex.Fip.Device
{
    /// <summary>
    /// Splits a code into critical bits and warning bits; each set bit falls in exactly one of the
    /// two.
    /// </summary>
    public static class MalfunctionCodeExtensions
    {
        /// <summary>
        /// Malfunctions that the probe can go on with.
        /// </summary>
        private const MalfunctionCode WarningMask = MalfunctionCode.MalfunctionTimeout;

        /// <summary>
        /// Each malfunction bit set in the code that stops the probe.
        /// </summary>
        public static MalfunctionCode[] ToCriticalErrorCodes(this MalfunctionCode code)
        {
            // Every bit except the timeout bit is critical; e.g. 3 (timeout and checksum) gives
            // only MalfunctionChecksum.
            return GetBits(code & ~WarningMask);
        }

        /// <summary>
        /// Each malfunction bit set in the code that the probe can go on with.
        /// </summary>
        public static MalfunctionCode[] ToWarningCodes(this MalfunctionCode code)
        {
            return GetBits(code & WarningMask);
        }

        private static MalfunctionCode[] GetBits(MalfunctionCode code)
        {
            // Tests bits 0 to 30 and gives one flag for each set bit, lowest first; a code of 0
            // gives an empty array.
            return Enumerable.Range(0, 31)
                .Select(bit => (MalfunctionCode)(1 << bit))
                .Where(flag => (code & flag) != 0)
                .ToArray();
        }
    }
}
