// Stand-in for the maker's report engine (Ralsanex.Report), written from the program's callers.
using System.Collections.Generic;

namespace Ralsanex.Report.Module.Common
{
    /// <summary>
    /// The content of a report, ready to be laid out: heading, parts of named values, and one block a fiber.
    /// </summary>
    public class ReportDocument
    {
        public string Title { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Date of the measure, as the report shows it.
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// Verdict of the whole measure (PASS, FAIL ...), null when the report leaves it out.
        /// </summary>
        public string Verdict { get; set; }

        public string FontName { get; set; }

        /// <summary>
        /// Footer text of each page (date of the report), null for none.
        /// </summary>
        public string Footer { get; set; }

        public bool IncludePageNumber { get; set; }

        public bool IncludeSignature { get; set; }

        public List<ReportPart> Parts { get; } = new List<ReportPart>();

        public List<ReportFiber> Fibers { get; } = new List<ReportFiber>();
    }

    /// <summary>
    /// A titled list of named values.
    /// </summary>
    public class ReportPart
    {
        public ReportPart(string title)
        {
            Title = title;
        }

        public string Title { get; }

        public List<KeyValuePair<string, string>> Rows { get; } = new List<KeyValuePair<string, string>>();
    }

    /// <summary>
    /// One fiber: its verdict, image and result lines.
    /// </summary>
    public class ReportFiber
    {
        public string Name { get; set; }

        public string Verdict { get; set; }

        public string ImageName { get; set; }

        /// <summary>
        /// The PNG image, null when the report leaves it out.
        /// </summary>
        public byte[] Image { get; set; }

        public List<ReportLine> Lines { get; } = new List<ReportLine>();
    }

    /// <summary>
    /// A result line of a fiber: a zone (Level 0) or one of its criteria (Level 1).
    /// </summary>
    public class ReportLine
    {
        public int Level { get; set; }

        public string Name { get; set; }

        public string Detail { get; set; }

        public string Verdict { get; set; }
    }
}
