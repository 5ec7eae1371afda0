// Stand-in for the maker's report engine (Ralsanex.Report), written from the program's callers.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using PdfSharpCore.Pdf;
using Ralsanex.Report.Module.Common;
using Ralsanex.Report.Module.Common.Interfaces;

namespace Ralsanex.Report.FoNet
{
    /// <summary>
    /// Lays a report out as a PDF document (A4 pages, PdfSharpCore).
    /// </summary>
    public class FoNetGenerator : IReportGenerator
    {
        private const double Margin = 40;
        private const double LineHeight = 14;
        private static readonly object FontLock = new object();

        private PdfDocument _pdf;
        private PdfPage _page;
        private XGraphics _graphics;
        private double _y;
        private XFont _font;
        private XFont _bold;
        private XFont _heading;
        private XFont _title;

        public FoNetGenerator()
        {
            lock (FontLock)
            {
                if (!(GlobalFontSettings.FontResolver is ReportFontResolver))
                {
                    GlobalFontSettings.FontResolver = new ReportFontResolver();
                }
            }
        }

        public string Extension => ".pdf";

        public byte[] Generate(ReportDocument document)
        {
            var family = string.IsNullOrEmpty(document.FontName) ? ReportFontResolver.DefaultFamily : document.FontName;
            var options = new XPdfFontOptions(PdfFontEncoding.Unicode);
            _font = new XFont(family, 9, XFontStyle.Regular, options);
            _bold = new XFont(family, 9, XFontStyle.Bold, options);
            _heading = new XFont(family, 12, XFontStyle.Bold, options);
            _title = new XFont(family, 18, XFontStyle.Bold, options);

            using (_pdf = new PdfDocument())
            {
                _pdf.Info.Title = document.Title + " - " + document.FileName;
                _pdf.Info.Subject = document.FileName;
                NewPage();

                Write(document.Title, _title, XBrushes.Black, Margin, 24);
                WriteRow("File", document.FileName);
                WriteRow("Date", document.Date);
                if (document.Verdict != null)
                {
                    Space(LineHeight + 4);
                    _graphics.DrawString("Result:", _heading, XBrushes.Black, Margin, _y + 12);
                    _graphics.DrawString(document.Verdict, _heading, VerdictBrush(document.Verdict), Margin + 170, _y + 12);
                    _y += LineHeight + 8;
                }

                foreach (var part in document.Parts)
                {
                    WriteHeading(part.Title, null, 0);
                    foreach (var row in part.Rows)
                    {
                        WriteRow(row.Key, row.Value);
                    }
                }

                foreach (var fiber in document.Fibers)
                {
                    using (var image = fiber.Image == null ? null : XImage.FromStream(() => new MemoryStream(fiber.Image)))
                    {
                        // The heading stays on the page of the image.
                        WriteHeading(fiber.Name, fiber.Verdict, image == null ? 0 : ImageHeight(image) + 8);
                        if (image != null)
                        {
                            WriteImage(image);
                        }
                    }

                    foreach (var line in fiber.Lines)
                    {
                        WriteLine(line);
                    }
                }

                if (document.IncludeSignature)
                {
                    Space(3 * LineHeight);
                    _y += 2 * LineHeight;
                    _graphics.DrawString("Signature: ______________________________", _font, XBrushes.Black, Margin, _y);
                    _y += LineHeight;
                }

                _graphics.Dispose();
                WriteFooters(document);

                using (var stream = new MemoryStream())
                {
                    _pdf.Save(stream, false);
                    return stream.ToArray();
                }
            }
        }

        private double Width => _page.Width.Point - (2 * Margin);

        private void NewPage()
        {
            _graphics?.Dispose();
            _page = _pdf.AddPage();
            _page.Size = PdfSharpCore.PageSize.A4;
            _graphics = XGraphics.FromPdfPage(_page);
            _y = Margin;
        }

        /// <summary>
        /// Starts a new page when what follows needs more room than the page has left.
        /// </summary>
        private void Space(double height)
        {
            if (_y + height > _page.Height.Point - Margin - LineHeight)
            {
                NewPage();
            }
        }

        private void Write(string text, XFont font, XBrush brush, double x, double height)
        {
            Space(height);
            _graphics.DrawString(text ?? string.Empty, font, brush, x, _y + (height * 0.75));
            _y += height;
        }

        private void WriteHeading(string text, string verdict, double following)
        {
            Space((3 * LineHeight) + following);
            _y += 8;
            _graphics.DrawString(text, _heading, XBrushes.Black, Margin, _y + 12);
            if (verdict != null)
            {
                _graphics.DrawString(verdict, _heading, VerdictBrush(verdict), Margin + 170, _y + 12);
            }

            _y += 16;
            _graphics.DrawLine(XPens.Gray, Margin, _y, Margin + Width, _y);
            _y += 4;
        }

        private void WriteRow(string name, string value)
        {
            var lines = Wrap(value, _font, Width - 170);
            Space(lines.Count * LineHeight);
            _graphics.DrawString(name ?? string.Empty, _bold, XBrushes.Black, Margin, _y + 10);
            foreach (var line in lines)
            {
                _graphics.DrawString(line, _font, XBrushes.Black, Margin + 170, _y + 10);
                _y += LineHeight;
            }
        }

        private void WriteLine(ReportLine line)
        {
            Space(LineHeight);
            var indent = line.Level * 15;
            _graphics.DrawString(line.Name ?? string.Empty, line.Level == 0 ? _bold : _font, XBrushes.Black, Margin + indent, _y + 10);
            _graphics.DrawString(line.Detail ?? string.Empty, _font, XBrushes.Black, Margin + 230, _y + 10);
            _graphics.DrawString(line.Verdict ?? string.Empty, _bold, VerdictBrush(line.Verdict), Margin + 420, _y + 10);
            _y += LineHeight;
        }

        /// <summary>
        /// Height of an image drawn at most 220 points wide and high.
        /// </summary>
        private static double ImageHeight(XImage image)
        {
            return image.PointHeight * Math.Min(220 / image.PointWidth, 220 / image.PointHeight);
        }

        private void WriteImage(XImage image)
        {
            var height = ImageHeight(image);
            Space(height + 8);
            _graphics.DrawImage(image, Margin, _y + 4, image.PointWidth * height / image.PointHeight, height);
            _y += height + 8;
        }

        private void WriteFooters(ReportDocument document)
        {
            for (var i = 0; i < _pdf.PageCount; i++)
            {
                var page = _pdf.Pages[i];
                using (var graphics = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
                {
                    var y = page.Height.Point - (Margin / 2);
                    if (document.Footer != null)
                    {
                        graphics.DrawString(document.Footer, _font, XBrushes.Gray, Margin, y);
                    }

                    var pageText = (document.FileName ?? string.Empty) + (document.IncludePageNumber ? string.Format("   Page {0} / {1}", i + 1, _pdf.PageCount) : string.Empty);
                    graphics.DrawString(pageText, _font, XBrushes.Gray, new XRect(Margin, y - 10, page.Width.Point - (2 * Margin), 12), XStringFormats.TopRight);
                }
            }
        }

        private List<string> Wrap(string text, XFont font, double width)
        {
            var lines = new List<string>();
            foreach (var paragraph in (text ?? string.Empty).Replace("\r", string.Empty).Split('\n'))
            {
                var line = string.Empty;
                foreach (var word in paragraph.Split(' '))
                {
                    var candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && _graphics.MeasureString(candidate, font).Width > width)
                    {
                        lines.Add(line);
                        line = word;
                    }
                    else
                    {
                        line = candidate;
                    }
                }

                lines.Add(line);
            }

            return lines;
        }

        private static XBrush VerdictBrush(string verdict)
        {
            switch (verdict)
            {
                case "PASS":
                    return XBrushes.Green;
                case "FAIL":
                    return XBrushes.Red;
                default:
                    return XBrushes.Black;
            }
        }
    }
}
