// Stand-in for the maker's report engine (Ralsanex.Report), written from the program's callers.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Ralsanex.Kernos.Optical;
using Ralsanex.Mxp.Module.Common;
using Ralsanex.Mxp.Module.Fip;
using Ralsanex.Report.Module.Common;
using Ralsanex.Report.Module.Common.Metadata;
using Ralsanex.Report.Module.Common.Providers;

namespace Ralsanex.Report.Module.Fip
{
    /// <summary>
    /// Writes the report of a fiber inspection measure as an HTML page, its images inline.
    /// </summary>
    public class HtmlReportFactory
    {
        public HtmlReportFactory(FipMetadata sections, MetaData metadata, string fileName)
        {
            Sections = sections;
            Metadata = metadata;
            FileName = fileName;
        }

        protected FipMetadata Sections { get; }

        protected MetaData Metadata { get; }

        /// <summary>
        /// Path of the report file.
        /// </summary>
        protected string FileName { get; }

        /// <summary>
        /// Writes the report of a measure to the report file.
        /// </summary>
        public void SaveFile(OpticalData data)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(FileName));
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(FileName, CreateFile(CreateDocument(data)));
        }

        protected virtual byte[] CreateFile(ReportDocument document)
        {
            return Encoding.UTF8.GetBytes(WriteHtml(document, fiber => "data:image/png;base64," + Convert.ToBase64String(fiber.Image)));
        }

        /// <summary>
        /// The content of the report of a measure, made through its exchange files.
        /// </summary>
        protected ReportDocument CreateDocument(OpticalData data)
        {
            var settings = new Ralsanex.Mxp.Module.Fip.FipMetadata
            {
                Type = Metadata.ReportType,
                FileName = Metadata.MeasurementFile,
                TimeZoneTicks = Metadata.TimeZone.Ticks,
                DateFormat = Metadata.DateFormat,
                TimeFormat = Metadata.TimeFormat,
                GenerateSplitMeasures = Metadata.GenerateSplitMeasures,
                PowerUnit = Metadata.PowerUnit,
            };
            using (var aggregator = new ArtifactsAggregator(new FipFileBuilder(data, settings.AsDictionary())))
            using (var provider = new ArtifactsProvider(aggregator.Artifacts))
            {
                return FipReportContent.Read(provider, Metadata, Sections);
            }
        }

        /// <summary>
        /// The report as an HTML page.
        /// </summary>
        /// <param name="document">The content of the report.</param>
        /// <param name="imageSource">The address of a fiber's image.</param>
        protected static string WriteHtml(ReportDocument document, Func<ReportFiber, string> imageSource)
        {
            var html = new StringBuilder();
            html.AppendLine("<!DOCTYPE html>");
            html.AppendLine("<html><head><meta charset=\"utf-8\"/>");
            html.AppendFormat("<title>{0} - {1}</title>", Encode(document.Title), Encode(document.FileName)).AppendLine();
            html.AppendFormat("<style>body{{font-family:'{0}',sans-serif;margin:2em}}table{{border-collapse:collapse;margin-bottom:1em}}"
                + "td,th{{border:1px solid #bbb;padding:3px 8px;text-align:left}}.PASS{{color:#080}}.FAIL{{color:#c00}}.sub td:first-child{{padding-left:2em}}</style>",
                Encode(document.FontName ?? "sans-serif")).AppendLine();
            html.AppendLine("</head><body>");
            html.AppendFormat("<h1>{0}</h1>", Encode(document.Title)).AppendLine();
            html.AppendLine("<table>");
            AppendRow(html, "File", document.FileName);
            AppendRow(html, "Date", document.Date);
            if (document.Verdict != null)
            {
                html.AppendFormat("<tr><th>Result</th><td class=\"{0}\"><b>{0}</b></td></tr>", Encode(document.Verdict)).AppendLine();
            }

            html.AppendLine("</table>");
            foreach (var part in document.Parts)
            {
                html.AppendFormat("<h2>{0}</h2><table>", Encode(part.Title)).AppendLine();
                foreach (var row in part.Rows)
                {
                    AppendRow(html, row.Key, row.Value);
                }

                html.AppendLine("</table>");
            }

            foreach (var fiber in document.Fibers)
            {
                html.AppendFormat("<h2>{0} <span class=\"{1}\">{1}</span></h2>", Encode(fiber.Name), Encode(fiber.Verdict)).AppendLine();
                if (fiber.Image != null)
                {
                    html.AppendFormat("<p><img src=\"{0}\" alt=\"{1}\" style=\"max-width:400px\"/></p>", imageSource(fiber), Encode(fiber.Name)).AppendLine();
                }

                if (fiber.Lines.Any())
                {
                    html.AppendLine("<table><tr><th>Zone</th><th></th><th>Result</th></tr>");
                    foreach (var line in fiber.Lines)
                    {
                        html.AppendFormat("<tr{0}><td>{1}</td><td>{2}</td><td class=\"{3}\">{3}</td></tr>",
                            line.Level > 0 ? " class=\"sub\"" : string.Empty, Encode(line.Name), Encode(line.Detail), Encode(line.Verdict)).AppendLine();
                    }

                    html.AppendLine("</table>");
                }
            }

            if (document.IncludeSignature)
            {
                html.AppendLine("<p>Signature: ______________________________</p>");
            }

            if (document.Footer != null)
            {
                html.AppendFormat("<p><small>{0}</small></p>", Encode(document.Footer)).AppendLine();
            }

            html.AppendLine("</body></html>");
            return html.ToString();
        }

        private static void AppendRow(StringBuilder html, string name, string value)
        {
            html.AppendFormat("<tr><th>{0}</th><td>{1}</td></tr>", Encode(name), Encode(value)).AppendLine();
        }

        private static string Encode(string text)
        {
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }
    }
}
