using System.Collections.Generic;

namespace Ralsanex.Fip.Api.FipKey.Models
{
    /// <summary>
    /// The options a FIP key gives one probe, named by its serial number.
    /// </summary>
    public class CMaxFipKey
    {
        /// <summary>
        /// FipKeyImporter matches this value trimmed and ignoring case.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Starts as an empty list, so a key with no operations is never null unless set so.
        /// </summary>
        public List<CMaxFipKeyOperation> Operations { get; set; } = new List<CMaxFipKeyOperation>();
    }

    /// <summary>
    /// One operation of a FIP key: an option (Name, a FipOptions value) to "add" or "remove".
    /// </summary>
    public class CMaxFipKeyOperation
    {
        public string Name { get; set; }

        public string Operation { get; set; }
    }
}
