/*
 * Holds one file to share, its HTML description, and a delete-after-sharing flag.
 */
using System;

namespace FipMobile.Sharing
{
    public class ShareFileModel
    {
        public Boolean MustDeleteFileAfterSharing { get; set; }

        public string FilePath { get; set; }

        public string HtmlContent { get; set; }
    }
}
