// Stand-in for the maker's report engine (Ralsanex.Report), written from the program's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ralsanex.Report.Module.Common;
using Ralsanex.Report.Module.Common.Metadata;
using Ralsanex.Report.Module.Common.Providers;

namespace Ralsanex.Report.Module.Fip
{
    /// <summary>
    /// Reads the XML summary of a fiber inspection measure (and its images) into the content of a report,
    /// keeping the sections the report settings ask for.
    /// </summary>
    internal static class FipReportContent
    {
        /// <param name="provider">The summary and images of the measure.</param>
        /// <param name="metadata">File name, date formats, font and page options.</param>
        /// <param name="sections">The sections to show, null for all of them.</param>
        public static ReportDocument Read(ArtifactsProvider provider, MetaData metadata, FipMetadata sections)
        {
            var summaryBytes = provider.GetSummary();
            if (summaryBytes == null)
            {
                throw new InvalidOperationException("The measure has no summary to report.");
            }

            XElement summary;
            using (var stream = new MemoryStream(summaryBytes))
            {
                summary = XDocument.Load(stream).Root;
            }

            var multiFiber = (sections != null && sections.MpoReport) || (bool?)summary.Attribute("multiFiber") == true;
            var fileName = (string)summary.Attribute("file");
            var document = new ReportDocument
            {
                Title = multiFiber ? "Multi-fiber inspection report" : "Fiber inspection report",
                FileName = string.IsNullOrEmpty(fileName) ? metadata.MeasurementFile : fileName,
                Date = DateTimeOffset.TryParse((string)summary.Attribute("date"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                    ? metadata.FormatDate(date)
                    : string.Empty,
                FontName = metadata.FontName,
                Footer = metadata.IncludeDate ? "Report made " + metadata.FormatDate(DateTimeOffset.Now) : null,
                IncludePageNumber = metadata.IncludePageNumber,
                IncludeSignature = metadata.IncludeSignature,
                Verdict = sections == null || sections.IncludeGlobalStatus ? ShowVerdict((string)summary.Attribute("verdict")) : null,
            };

            var fields = summary.Element("Identification")?.Elements("Field").ToList() ?? new List<XElement>();
            AddFields(document, "General information", fields, "General", sections == null || sections.IncludeGeneralInfo);
            AddFields(document, "Locations", fields, "Locations", sections == null || sections.IncludeLocations);
            AddFields(document, "Identifiers", fields, "Identifiers", sections == null || sections.IncludeIdentifiers);

            var configuration = summary.Element("TestConfiguration");
            if (configuration != null && (sections == null || sections.IncludeParameters))
            {
                var part = new ReportPart("Test configuration");
                part.Rows.Add(Row("Name", (string)configuration.Attribute("name")));
                part.Rows.AddRange(configuration.Elements("Parameter").Select(x => Row((string)x.Attribute("name"), (string)x.Attribute("value"))));
                document.Parts.Add(part);
            }

            foreach (var fiberElement in summary.Element("Fibers")?.Elements("Fiber") ?? Enumerable.Empty<XElement>())
            {
                var fiber = new ReportFiber
                {
                    Name = "Fiber " + (string)fiberElement.Attribute("name"),
                    Verdict = ShowVerdict((string)fiberElement.Attribute("verdict")),
                    ImageName = (string)fiberElement.Attribute("image"),
                };
                if (sections == null || sections.IncludeImage)
                {
                    fiber.Image = provider.GetArtifact(fiber.ImageName);
                }

                var error = (string)fiberElement.Attribute("error");
                if (!string.IsNullOrEmpty(error))
                {
                    fiber.Lines.Add(new ReportLine { Name = "Analysis error", Detail = error, Verdict = fiber.Verdict });
                }

                foreach (var zone in fiberElement.Elements("Zone"))
                {
                    if (sections == null || sections.IncludeVariableResults)
                    {
                        fiber.Lines.Add(new ReportLine
                        {
                            Name = (string)zone.Attribute("name"),
                            Detail = (string)zone.Attribute("size"),
                            Verdict = ShowVerdict((string)zone.Attribute("verdict")),
                        });
                    }

                    if (sections == null || sections.IncludeSecondVariableResults)
                    {
                        fiber.Lines.AddRange(zone.Elements("Criterion").Select(x => new ReportLine
                        {
                            Level = 1,
                            Name = (string)x.Attribute("kind") + " " + (string)x.Attribute("range"),
                            Detail = string.Format(CultureInfo.InvariantCulture, "{0} found, {1} allowed", (string)x.Attribute("count"), (string)x.Attribute("tolerance")),
                            Verdict = ShowVerdict((string)x.Attribute("verdict")),
                        }));
                    }
                }

                document.Fibers.Add(fiber);
            }

            return document;
        }

        /// <summary>
        /// A verdict of the summary as a report shows it.
        /// </summary>
        public static string ShowVerdict(string verdict)
        {
            switch (verdict)
            {
                case "Pass":
                    return "PASS";
                case "Fail":
                    return "FAIL";
                default:
                    return "Not analyzed";
            }
        }

        private static void AddFields(ReportDocument document, string title, List<XElement> fields, string section, bool included)
        {
            var part = new ReportPart(title);
            part.Rows.AddRange(fields.Where(x => (string)x.Attribute("section") == section)
                .Select(x => Row((string)x.Attribute("name"), (string)x.Attribute("value"))));
            if (included && part.Rows.Count > 0)
            {
                document.Parts.Add(part);
            }
        }

        private static KeyValuePair<string, string> Row(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value ?? string.Empty);
        }
    }
}
