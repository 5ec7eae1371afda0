using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FipApp.States;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Serialization;
using Ralsanex.Fip.ViewModels.Commands;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Advanced;
using PdfSharpCore.Pdf.IO;
using Xamarin.Forms;
using Xunit;

namespace FipMobile.Tests
{
    /// <summary>
    /// The probe jobs on the simulated probe, from the main screen: connect and live video (J01, J03), the capture
    /// analysed against the selected test configuration (J05), save (J08), the PDF report
    /// with the file name and verdict (J18) and disconnect (J02).
    /// </summary>
    [Collection("phone")]
    public class ProbeTests
    {
        private readonly Phone _phone;

        public ProbeTests(Phone phone)
        {
            _phone = phone;
        }

        [Fact]
        public void StartLiveVideoConnectsCapturesWithTheVerdictSavesReportsAndDisconnects()
        {
            // The simulated probe captures by itself (auto-capture of the selected configuration) once connected;
            // its SimulationResults "PF" grade the first fiber Pass.
            _phone.ConnectAndCapture();
            // The container is read directly, while its objects are fetched through Ui.
            var container = FipMobile.Droid.FipApplicationAndroid.Current.Container;
            var states = _phone.Ui(() => container.Get<ApplicationStatesSubject>());
            Assert.True(_phone.WaitFor(() => StartTests.Texts(Application.Current.VisiblePage).Contains("PASS"), 10), "the verdict is not shown");

            // Saved is the state the Report item reads (a report of an unsaved measure names the report file).
            var test = _phone.Ui(() => container.Get<Ralsanex.Fip.ViewModels.Models.TestsSubject>().MeasureTest);
            _phone.Ui(() => Application.Current.VisiblePage.ToolbarItems.First(t => t.Text == "Save").Activate());
            // Both the Saved state and the file on disk are awaited, since the file is read back
            // just below.
            Assert.True(_phone.WaitFor(() => test.IsStateSet(Ralsanex.Fip.Models.Tests.FipTestState.Saved) && System.IO.File.Exists(test.Measure.FilePath), 30), "no .cmax2 saved");
            var saved = _phone.Ui(() => test.Measure.FilePath);
            using (var stream = System.IO.File.OpenRead(saved))
            {
                var data = FileFactory.CreateReader(stream).Read();
                // Single requires the saved file to hold exactly one measure.
                var measure = data.GetAllCmaxV2().Single();
                Assert.True(data.GetGlobalPassFail(measure));
            }

            _phone.Ui(() => Application.Current.VisiblePage.ToolbarItems.First(t => t.Text == "Report").Activate());
            // The wait lasts until the file has content, not only until it exists, before it is
            // parsed.
            Assert.True(_phone.WaitFor(() => System.IO.File.Exists(test.ReportFilePath) && new FileInfo(test.ReportFilePath).Length > 0, 30), "no PDF report");
            var report = PdfText(test.ReportFilePath);
            Assert.Contains(Path.GetFileName(saved), report);
            Assert.Contains("PASS", report);

            // The probe is let go while the result is shown, then the live view comes back.
            var connection = _phone.Ui(() => container.Get<Ralsanex.Fip.Models.Fip.ConnectionInfoBase>());
            Assert.True(_phone.Ui(() => connection.FipHandleIsValid()));
            _phone.Ui(() => container.Get<DisconnectCommand>().Execute(null));
            Assert.True(_phone.WaitFor(() => !connection.FipHandleIsValid(), 30), "the probe does not disconnect");
            _phone.Ui(() => container.Get<FipApp.ViewModels.FipTabViewModel>().GoToLiveVideo());
            Assert.True(_phone.WaitFor(() => states.ApplicationState == ApplicationState.Disconnected, 10), "the live view does not come back");
        }

        /// <summary>
        /// The text a PDF shows: the glyphs of each string it draws, mapped back through its font's ToUnicode map.
        /// </summary>
        private static string PdfText(string path)
        {
            var text = new StringBuilder();
            // Import mode opens the report read-only.
            foreach (var page in PdfReader.Open(path, PdfDocumentOpenMode.Import).Pages)
            {
                var fonts = page.Resources.Elements.GetDictionary("/Font");
                // The maps are keyed by the page's font resource names, the same names that Tf
                // operators select.
                var maps = fonts.Elements.Keys.ToDictionary(k => k, k => ToUnicode(fonts.Elements.GetDictionary(k)));
                // This stays null until the first Tf. A Tj before any font selection would throw.
                Dictionary<int, char> map = null;
                foreach (var content in page.Contents.Elements.Select(e => ((PdfReference)e).Value).OfType<PdfDictionary>())
                {
                    // Only font selections and hex-string Tj operators are matched. Literal
                    // strings and TJ arrays add no text.
                    foreach (Match m in Regex.Matches(Encoding.ASCII.GetString(content.Stream.UnfilteredValue), @"(/F\d+) [\d.]+ Tf|<([0-9A-F]+)> Tj"))
                    {
                        if (m.Groups[1].Success)
                        {
                            map = maps[m.Groups[1].Value];
                            continue;
                        }

                        // Each glyph is 4 hex digits. For example, "00240025" reads as glyphs 0x24
                        // and 0x25.
                        for (var i = 0; i < m.Groups[2].Value.Length; i += 4)
                        {
                            // A glyph absent from the font's map throws KeyNotFoundException.
                            text.Append(map[Convert.ToInt32(m.Groups[2].Value.Substring(i, 4), 16)]);
                        }

                        // Each drawn string ends up on its own line.
                        text.AppendLine();
                    }
                }
            }

            return text.ToString();
        }

        private static Dictionary<int, char> ToUnicode(PdfDictionary font)
        {
            var map = new Dictionary<int, char>();
            var cmap = Encoding.ASCII.GetString(font.Elements.GetDictionary("/ToUnicode").Stream.UnfilteredValue);
            // Only the three-value bfrange entries are read. Single bfchar entries and array-form
            // ranges are not matched.
            foreach (Match m in Regex.Matches(cmap, @"<([0-9A-F]{4})><([0-9A-F]{4})><([0-9A-F]{4})>"))
            {
                int first = Convert.ToInt32(m.Groups[1].Value, 16), last = Convert.ToInt32(m.Groups[2].Value, 16), unicode = Convert.ToInt32(m.Groups[3].Value, 16);
                for (var glyph = first; glyph <= last; glyph++)
                {
                    // A range maps by offset from its start. For example, <0003><0005><0041> maps
                    // glyphs 3, 4 and 5 to 'A', 'B' and 'C'.
                    map[glyph] = (char)(unicode + glyph - first);
                }
            }

            return map;
        }

        /// <summary>
        /// The simulated probe's firmware is older than the program's: the update it recommends is declined.
        /// </summary>
        internal static bool AnswerFirmwareQuestion()
        {
            // Only an alert that offers Cancel is answered. With none pending, nothing happens.
            var alert = Page.PendingAlerts.FirstOrDefault(a => a.Title.Contains("Firmware") && a.Choices.Contains("Cancel"));
            alert?.Answer("Cancel");
            // The result is always false, whether or not an alert was answered.
            return false;
        }
    }
}
