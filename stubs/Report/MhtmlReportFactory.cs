// Stand-in for the maker's report engine (Ralsanex.Report), written from the program's callers.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Ralsanex.Report.Module.Common;
using Ralsanex.Report.Module.Common.Metadata;

namespace Ralsanex.Report.Module.Fip
{
    /// <summary>
    /// Writes the report of a fiber inspection measure as a web archive (MHTML): the HTML page and its images
    /// as the parts of one MIME multipart/related message.
    /// </summary>
    public class MhtmlReportFactory : HtmlReportFactory
    {
        private const string PageLocation = "report.html";

        public MhtmlReportFactory(FipMetadata sections, MetaData metadata, string fileName)
            : base(sections, metadata, fileName)
        {
        }

        protected override byte[] CreateFile(ReportDocument document)
        {
            var boundary = "----=_NextPart_" + Guid.NewGuid().ToString("N");
            var mime = new StringBuilder();
            mime.Append("From: <Saved by the report engine>\r\n");
            mime.AppendFormat("Subject: {0} - {1}\r\n", document.Title, document.FileName);
            mime.AppendFormat("Date: {0}\r\n", DateTimeOffset.Now.ToString("r", CultureInfo.InvariantCulture));
            mime.Append("MIME-Version: 1.0\r\n");
            mime.AppendFormat("Content-Type: multipart/related; type=\"text/html\"; boundary=\"{0}\"\r\n\r\n", boundary);
            mime.Append("This is a multi-part message in MIME format.\r\n\r\n");

            var html = WriteHtml(document, fiber => fiber.ImageName);
            AppendPart(mime, boundary, "text/html; charset=\"utf-8\"", PageLocation, Encoding.UTF8.GetBytes(html));
            foreach (var fiber in document.Fibers.Where(x => x.Image != null))
            {
                AppendPart(mime, boundary, "image/png", fiber.ImageName, fiber.Image);
            }

            mime.AppendFormat("--{0}--\r\n", boundary);
            return Encoding.ASCII.GetBytes(mime.ToString());
        }

        private static void AppendPart(StringBuilder mime, string boundary, string contentType, string location, byte[] content)
        {
            mime.AppendFormat("--{0}\r\n", boundary);
            mime.AppendFormat("Content-Type: {0}\r\n", contentType);
            mime.Append("Content-Transfer-Encoding: base64\r\n");
            mime.AppendFormat("Content-Location: {0}\r\n\r\n", location);
            mime.Append(Convert.ToBase64String(content, Base64FormattingOptions.InsertLineBreaks).Replace("\r\n", "\n").Replace("\n", "\r\n"));
            mime.Append("\r\n\r\n");
        }
    }
}
