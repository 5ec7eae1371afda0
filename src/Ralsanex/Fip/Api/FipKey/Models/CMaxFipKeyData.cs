using System.Collections.Generic;

namespace Ralsanex.Fip.Api.FipKey.Models
{
    /// <summary>
    /// The content of a .mkey file: the keys it holds and whether its signature was verified.
    /// </summary>
    public class CMaxFipKeyData
    {
        /// <summary>
        /// Starts empty. FipKeyImporter ignores the keys of data that is not verified.
        /// </summary>
        public List<CMaxFipKey> Keys { get; set; } = new List<CMaxFipKey>();

        /// <summary>
        /// True only when the maker's signature of the keys was verified.
        /// </summary>
        public bool IsVerified { get; set; }
    }
}
