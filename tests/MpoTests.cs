using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using FipApp.States;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.ViewModels.Models;
using Xamarin.Forms;
using Xunit;

namespace FipMobile.Tests
{
    /// <summary>
    /// The three-step MPO inspection (J06) with its analysis configuration chosen on the test configuration page (J14)
    /// and its detailed result (J07), and the report of a fiber detection error (J27), on the simulated probe, which
    /// presents two rows of twelve fibers graded Pass and Fail in turn.
    /// </summary>
    [Collection("phone")]
    public class MpoTests
    {
        private readonly Phone _phone;

        public MpoTests(Phone phone)
        {
            _phone = phone;
        }

        [Fact]
        public void AThreeStepMpoCaptureFromTheCaptureButtonGradesEachFiberWithPolarityAndContinuity()
        {
            try
            {
                // Each test edits the configuration inside try/finally, so the single fiber is set
                // back even when an assert fails. Other tests share the phone.
                EditAnalysisConfiguration("2x12 [24 ○]", true);
                CaptureThreeSteps();
                // Three captures and their analysis get up to 60 seconds.
                Assert.True(_phone.WaitFor(() => Phone.Get<ApplicationStatesSubject>().ApplicationState == ApplicationState.Capture, 60), "no result");

                var fibers = _phone.Ui(() => Phone.Get<TestsSubject>().MeasureTest.Measure.MeasureConnector.Fibers.Select(f => f.InspectionResult).ToArray());
                // The 24 fibers alternate from index 0: fiber 0 Pass, fiber 1 Fail, and so on to
                // fiber 23 Fail.
                Assert.Equal(Enumerable.Range(0, 24).Select(i => i % 2 == 0 ? InspectionResult.Pass : InspectionResult.Fail), fibers);
                Assert.True(_phone.WaitFor(() => StartTests.Texts(Application.Current.VisiblePage).Contains("FAIL"), 10), "the result is not shown");

                // The detailed result shows the continuity and polarity the configuration asks for.
                _phone.Ui(() => ModalPageTests.TapLabel("MEASUREMENT RESULT"));
                Assert.True(_phone.WaitFor(() => StartTests.Texts(Application.Current.VisiblePage).Contains("Continuity"), 10), "no detailed result");
                var texts = _phone.Ui(() => StartTests.Texts(Application.Current.VisiblePage));
                Assert.Contains("Polarity", texts);
                Assert.Contains(texts, t => t.StartsWith("FAIL: "));

                // A measure completed with its continuity unknown is not graded Pass.
                var testConfig = _phone.Ui(() => Phone.Get<TestsSubject>().MeasureTest.Measure.MeasureConnector.TestConfig);
                // A connector with no fibers and an Unknown completion status must not have an
                // overall Pass.
                Assert.NotEqual(Verdict.Pass, new MeasureConnector(new List<MpoFiber>(), testConfig, MpoResultCompletionStatus.Unknown).GlobalResult);
            }
            finally
            {
                EditAnalysisConfiguration(null, false);
            }
        }

        [Fact]
        public void AFiberDetectionErrorOffersTheReportWhichWritesTheDumpAndGoesBackToLiveVideo()
        {
            // The factory arrangement (one row of twelve) does not match the probe's fibers: they are not all detected.
            var folder = Path.Combine(_phone.Ui(() => Phone.Get<IFilesInfo>().DefaultDataFolder), "Dumps");
            // Dumps already in the folder are recorded, so only the one this test writes is
            // counted. A missing folder counts as empty.
            var before = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
            try
            {
                // A 1x12 arrangement against the probe's two rows of twelve causes the detection
                // error.
                EditAnalysisConfiguration("1x12 [12 ○]", false);
                CaptureThreeSteps();
                Assert.True(_phone.WaitFor(() => Page.PendingAlerts.Any(a => a.Message.Contains("report this error")), 60), "no report offered");
                _phone.Ui(() => Page.PendingAlerts.First().Answer("Yes"));

                Assert.True(_phone.WaitFor(() => Directory.Exists(folder) && Directory.GetFiles(folder, "Dump_*.zip").Except(before).Any(), 10), "no dump");
                Assert.True(_phone.WaitFor(() => StartTests.CanTap("capture.png"), 90), "live video does not come back");
                // Single fails if more than one new dump appeared.
                using (var zip = ZipFile.OpenRead(Directory.GetFiles(folder, "Dump_*.zip").Except(before).Single()))
                {
                    // Each of the three steps must put one non-empty section entry in the dump.
                    Assert.Equal(3, zip.Entries.Count(e => e.Name.StartsWith("section_") && e.Length > 0));
                    Assert.NotNull(zip.GetEntry("context.txt"));
                }

                // The next inspection starts again at the left step and ends in the question again.
                CaptureThreeSteps(false);
                Assert.True(_phone.WaitFor(() => Page.PendingAlerts.Any(a => a.Message.Contains("report this error")), 60), "the next inspection does not end");
                // No ends this inspection without writing a second dump.
                _phone.Ui(() => Page.PendingAlerts.First().Answer("No"));
            }
            finally
            {
                EditAnalysisConfiguration(null, false);
            }
        }

        /// <summary>
        /// From the disconnected view, the test configuration page's editor sets the three-step MPO connector with the
        /// fiber arrangement, and polarity and continuity on or off (a null arrangement sets the single fiber back).
        /// </summary>
        private void EditAnalysisConfiguration(string arrangement, bool polarityAndContinuity)
        {
            _phone.ToDisconnectedView();
            _phone.Ui(() => ModalPageTests.TapLabel("TEST CONFIGURATION"));
            Show("Edit");
            _phone.Ui(() => StartTests.TapButton("Edit"));
            Show("Connector type");
            // The connector's current value is the text right after its label. That value text is
            // what opens the list.
            var connector = _phone.Ui(() => StartTests.Texts(Application.Current.VisiblePage)[StartTests.Texts(Application.Current.VisiblePage).IndexOf("Connector type") + 1]);
            _phone.Ui(() => ModalPageTests.TapLabel(connector));
            Show("Multi-fiber transceiver");
            // The private TapRow here matches list rows by their text through Rows.
            TapRow(arrangement == null ? "Single fiber" : "Multi-fiber (3 steps)");
            Done();
            if (arrangement != null)
            {
                Show("Fiber arrangement");
                var shown = _phone.Ui(() => StartTests.Texts(Application.Current.VisiblePage)[StartTests.Texts(Application.Current.VisiblePage).IndexOf("Fiber arrangement") + 1]);
                _phone.Ui(() => ModalPageTests.TapLabel(shown));
                // This wait confirms the arrangement list is open.
                Show("4x12 [48 ○]");
                TapRow(arrangement);
                Done();
                Show("Polarity analysis");
                _phone.Ui(() =>
                {
                    // The first two enabled switches are left as they are. Every later enabled
                    // switch is set to the same value.
                    foreach (var toggle in ModalPageTests.Elements(Application.Current.VisiblePage).OfType<Switch>().Where(s => s.IsEnabled).Skip(2))
                    {
                        toggle.SetValueFromRenderer(Switch.IsToggledProperty, polarityAndContinuity);
                    }
                });
            }

            // The first Done closes the editor. The next Done closes the test configuration page
            // once its header is shown.
            Done();
            Show("SELECTED TEST CONFIGURATION");
            Done();
            Assert.True(_phone.WaitFor(() => StartTests.CanTap("Start live video"), 30), "the main page does not come back");
        }

        /// <summary>
        /// Connects, unless the live video is on, and takes the left, middle and right captures with the capture button.
        /// </summary>
        private void CaptureThreeSteps(bool connect = true)
        {
            if (connect)
                _phone.Ui(() => StartTests.TapButton("Start live video"));
            for (var step = 0; step < 3; step++)
            {
                // A firmware question may appear while waiting for the capture button; it is
                // answered and the wait goes on.
                Assert.True(_phone.WaitFor(() => ProbeTests.AnswerFirmwareQuestion() || StartTests.CanTap("capture.png"), 60), "no capture button at step " + step);
                // The section is taken before the tap, so this step's completion is the one
                // watched.
                var section = _phone.Ui(() => Phone.Get<ConnectionInfoBase>().FipHandle.MeasureInfo.Connector.Sections[step]);
                _phone.Ui(() => StartTests.TapButton("capture.png"));
                Assert.True(_phone.WaitFor(() => section.CaptureCompleted, 30), "step " + step + " is not captured");
            }
        }

        private void Show(string text)
        {
            Assert.True(_phone.WaitFor(() => StartTests.Texts(Application.Current.VisiblePage).Contains(text) || Rows().Any(r => r.Text == text), 10), text + " is not shown");
        }

        private void TapRow(string text)
        {
            _phone.Ui(() => Rows().First(r => r.Text == text).Tap());
        }

        /// <summary>
        /// The rows of the shown list: their text and their tap.
        /// </summary>
        private static (string Text, System.Action Tap)[] Rows()
        {
            return ModalPageTests.Elements(Application.Current.VisiblePage).OfType<ListView>()
                .SelectMany(list => list.Rows.Select((row, index) => (Text: (row as TextCell)?.Text ?? StartTests.Texts(row).FirstOrDefault(), Tap: (System.Action)(() => list.NotifyRowTapped(index)))))
                .ToArray();
        }

        /// <summary>
        /// The Done of the shown page or of the navigation page that holds it.
        /// </summary>
        private void Done()
        {
            _phone.Ui(() =>
            {
                Element page = Application.Current.VisiblePage;
                // The Done item may sit on an enclosing navigation page, so the parents are walked
                // up to the first page that has it.
                while (!(page is Page shown && shown.ToolbarItems.Any(t => t.Text == "Done")))
                {
                    page = page.Parent;
                }

                ((Page)page).ToolbarItems.First(t => t.Text == "Done").Activate();
            });
        }
    }
}
