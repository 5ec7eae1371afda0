/*
 * Drives the running app through its Android life cycle by calling activity callbacks directly,
 * then checks the shared state it reaches through Phone.Get, mostly ApplicationStatesSubject and
 * ConnectionInfoBase. Each test starts either from a connected probe with a capture
 * (ConnectAndCapture) or from a passed disclosure. Most tests end with ToDisconnectedView or a
 * DisconnectCommand so that the next test in the "phone" collection finds the probe let go.
 * Conditions that change asynchronously are polled with WaitFor, and values owned by the UI are
 * read through _phone.Ui, which returns the lambda's result. The position tests set
 * Geolocation.CurrentLocation and clear it in a finally block, so a failing assert cannot leave a
 * position behind for later tests.
 */
using System.IO;
using System.Linq;
using FipApp.States;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Serialization;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.ViewModels.Connection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace FipMobile.Tests
{
    /// <summary>
    /// The application's life on the phone: the activity paused and resumed puts the program to sleep and wakes it, a relaunch connects the last used probe
    /// (J28, J01), back asks to save an unsaved capture before the app closes (J28, J08),
    /// the phone's position tags the measures (J11) and gives a capture's identification its civic address and map (J10).
    /// </summary>
    [Collection("phone")]
    public class LifeCycleTests
    {
        /// <summary>
        /// Supplied by xUnit through the constructor. The Collection attribute keeps the tests of
        /// the "phone" collection from running in parallel with each other, which matters because
        /// they share one app.
        /// </summary>
        private readonly Phone _phone;

        public LifeCycleTests(Phone phone)
        {
            _phone = phone;
        }

        /// <summary>
        /// Expression-bodied, so each read calls Phone.Get again and gives the instance current at
        /// that moment instead of a cached one.
        /// </summary>
        private static ApplicationStatesSubject States => Phone.Get<ApplicationStatesSubject>();

        private static ConnectionInfoBase Connection => Phone.Get<ConnectionInfoBase>();

        [Fact]
        public void PausingTheActivityLetsTheProbeGoAndSleepsAndResumingItConnectsTheProbeAgain()
        {
            _phone.ConnectAndCapture();
            // Kept so that the same activity instance is paused and stopped here and later started
            // and resumed.
            var activity = _phone.Ui(() => Android.App.Application.CurrentActivity);
            // Taken before the pause so its Running flag can be checked once the app sleeps.
            var detection = _phone.Ui(() => Phone.Get<DetectionThreadLoop>());

            // The user leaves the app: the activity pauses and stops, the application sleeps.
            _phone.Ui(() => { activity.PerformPause(); activity.PerformStop(); });
            // Both must hold in the same poll: the secondary state is Sleeping and the probe
            // handle is no longer valid.
            Assert.True(_phone.WaitFor(() => States.ApplicationSecondaryState == ApplicationSecondaryState.Sleeping && !Connection.FipHandleIsValid(), 30), "the program does not sleep");
            // While asleep, asking for live video must leave the state at Disconnected rather than
            // reconnect.
            _phone.Ui(() => Phone.Get<GoToLiveVideoCommand>().Execute(null));
            Assert.Equal(ApplicationState.Disconnected, _phone.Ui(() => States.ApplicationState));
            Assert.False(_phone.Ui(() => detection.Running));

            // Back to the app: the application resumes and the probe, detected again, is connected by itself.
            _phone.Ui(() => { activity.PerformStart(); activity.PerformResume(); });
            // Each poll first calls ProbeTests.AnswerFirmwareQuestion. The wait ends when that
            // call returns true or when the state reaches Capture.
            Assert.True(_phone.WaitFor(() => ProbeTests.AnswerFirmwareQuestion() || States.ApplicationState == ApplicationState.Capture, 60), "the probe is not connected again");
            Assert.Equal(ApplicationSecondaryState.None, _phone.Ui(() => States.ApplicationSecondaryState));
            // The probe that comes back must be the same simulated one, as shown by its
            // descriptor's serial number.
            Assert.Equal("WifiSimulator", _phone.Ui(() => Connection.FipHandle.Descriptor.SerialNumber));
            _phone.ToDisconnectedView();
        }

        [Fact]
        public void ARelaunchConnectsTheLastUsedProbeByItself()
        {
            _phone.ConnectAndCapture();

            // Nothing is tapped after the relaunch, so reaching Capture here comes from the app
            // alone.
            _phone.Relaunch();
            Assert.True(_phone.WaitFor(() => ProbeTests.AnswerFirmwareQuestion() || States.ApplicationState == ApplicationState.Capture, 60), "the last used probe is not connected again");
            Assert.Equal("WifiSimulator", _phone.Ui(() => Connection.FipHandle.Descriptor.SerialNumber));

            // Let go by the user, the probe is not connected again by itself.
            _phone.ToDisconnectedView();
            _phone.Relaunch();
            // The disclosure is passed before looking for the Start live video button.
            _phone.PassDisclosure();
            Assert.True(_phone.WaitFor(() => StartTests.CanTap("Start live video"), 30), "the probe is not detected");
            // Here WaitFor must return false. Any state other than Disconnected within the limit
            // of 5 fails the test.
            Assert.False(_phone.WaitFor(() => States.ApplicationState != ApplicationState.Disconnected, 5), "the probe let go by the user is connected again");
        }

        [Fact]
        public void BackAfterAnUnsavedCaptureAsksToSaveItAndYesSavesItBeforeTheAppCloses()
        {
            _phone.ConnectAndCapture();
            // Snapshot of the .cmax2 files under Root. A save is later detected by the count
            // growing past this length.
            var saved = Directory.GetFiles(_phone.Root, "*.cmax2", SearchOption.AllDirectories);
            var activity = _phone.Ui(() => Android.App.Application.CurrentActivity);

            _phone.Ui(() => activity.OnBackPressed());
            PendingAlert question = null;
            // The alert is chosen by having both Yes and Cancel among its choices. It is kept in
            // question for the title check and for the answer.
            Assert.True(_phone.WaitFor(() => (question = Page.PendingAlerts.FirstOrDefault(a => a.Choices.Contains("Yes") && a.Choices.Contains("Cancel"))) != null, 10), "no question on back");
            Assert.Contains("not been saved", question.Title);
            // Until the question is answered, the back press must not start finishing the
            // activity.
            Assert.False(_phone.Ui(() => activity.IsFinishing));

            _phone.Ui(() => question.Answer("Yes"));
            // Both must be true together: the activity is destroyed, and at least one more .cmax2
            // file exists than before.
            Assert.True(_phone.WaitFor(() => activity.IsDestroyed && Directory.GetFiles(_phone.Root, "*.cmax2", SearchOption.AllDirectories).Length > saved.Length, 30), "the capture is not saved or the app stays");

            // Launched again, the app connects its last probe; the next test finds it let go.
            _phone.Relaunch();
            Assert.True(_phone.WaitFor(() => ProbeTests.AnswerFirmwareQuestion() || States.ApplicationState == ApplicationState.Capture, 60), "the app does not start again");
            _phone.ToDisconnectedView();
        }

        [Fact]
        public void ThePhonesPositionIsTaggedOnTheNextSavedMeasure()
        {
            _phone.PassDisclosure();
            var testInfo = _phone.Ui(() => Phone.Get<NewTestInfo>());
            try
            {
                // The phone gets a GPS fix; the program's location service reads it within its 20 s refresh.
                Geolocation.CurrentLocation = new Location(45.5017, -73.5673);
                // The latitude is compared exactly against the literal that was set, so the value
                // read back must match it without rounding.
                Assert.True(_phone.WaitFor(() => testInfo.Geolocation != null && testInfo.Geolocation.Latitude == 45.5017, 45), "the position is not read");

                _phone.ConnectAndCapture();
                var saved = Directory.GetFiles(_phone.Root, "*.cmax2", SearchOption.AllDirectories);
                // Save is triggered by activating its toolbar item, as a tap would.
                _phone.Ui(() => Application.Current.VisiblePage.ToolbarItems.First(t => t.Text == "Save").Activate());
                Assert.True(_phone.WaitFor(() => Directory.GetFiles(_phone.Root, "*.cmax2", SearchOption.AllDirectories).Length > saved.Length, 30), "no .cmax2 saved");
                // Except drops the files that existed before, and Single requires exactly one new
                // file.
                var file = Directory.GetFiles(_phone.Root, "*.cmax2", SearchOption.AllDirectories).Except(saved).Single();
                using (var stream = System.IO.File.OpenRead(file))
                {
                    // The saved file is parsed back and must hold exactly one CmaxV2 result. Its
                    // GeoPosition is compared to six decimal places in the next asserts.
                    var position = FileFactory.CreateReader(stream).Read().GetAllCmaxV2().Single().GeoPosition;
                    Assert.Equal(45.5017, position.Latitude, 6);
                    Assert.Equal(-73.5673, position.Longitude, 6);
                }
            }
            finally
            {
                Geolocation.CurrentLocation = null;
            }

            // This test disconnects through DisconnectCommand instead of ToDisconnectedView, then
            // waits for the handle to become invalid.
            _phone.Ui(() => Phone.Get<DisconnectCommand>().Execute(null));
            Assert.True(_phone.WaitFor(() => !Connection.FipHandleIsValid(), 30), "the probe does not disconnect");
        }

        [Fact]
        public void ACapturesIdentificationFindsTheCivicAddressOfItsPositionAndOpensItInTheMapsApp()
        {
            _phone.PassDisclosure();
            var testInfo = _phone.Ui(() => Phone.Get<NewTestInfo>());
            try
            {
                // The phone stands at Montreal's city hall, a place whose address the phone's geocoder knows.
                Geolocation.CurrentLocation = new Location(45.50874, -73.55402);
                Assert.True(_phone.WaitFor(() => testInfo.Geolocation != null && testInfo.Geolocation.Latitude == 45.50874, 45), "the position is not read");
                _phone.ConnectAndCapture();
                // The identification modal is opened by setting the state directly, not by
                // navigation.
                _phone.Ui(() => States.SetModalState(ModalState.Identification));
                Assert.True(_phone.WaitFor(() => Application.Current.VisiblePage.ToolbarItems.Any(t => t.Text == "Get civic address"), 10), "no civic address is offered");
                // The address is read from the identification view model. It must already be
                // filled once the Get civic address item has appeared.
                Assert.StartsWith("275 Rue Notre-Dame Est", _phone.Ui(() => Phone.Get<IdentificationProxy>().MeasureIdentification.GeolocationField.Geolocation.Address));

                // Get civic address asks which of the named fields takes the address, and fills the one chosen.
                _phone.Ui(() => Application.Current.VisiblePage.ToolbarItems.First(t => t.Text == "Get civic address").Activate());
                // The choice of field comes as an alert whose choices include Location A.
                Assert.True(_phone.WaitFor(() => Page.PendingAlerts.Any(a => a.Choices.Contains("Location A")), 10), "no field is offered for the address");
                _phone.Ui(() => Page.PendingAlerts.First(a => a.Choices.Contains("Location A")).Answer("Location A"));
                // Entries with null text are skipped before StartsWith is called.
                Assert.True(_phone.WaitFor(() => ModalPageTests.Elements(Application.Current.VisiblePage).OfType<Entry>().Any(e => e.Text != null && e.Text.StartsWith("275 Rue Notre-Dame Est")), 10), "the address is not put in the field");

                // Tapping the position opens it in the maps app.
                var before = Android.App.Application.OutsideIntents.Count;
                _phone.Ui(() =>
                {
                    // The last tappable view whose texts contain the formatted position. Longitude
                    // -73.55402 is shown unsigned with W and six decimals, as 73.554020 W.
                    var position = ModalPageTests.Elements(Application.Current.VisiblePage).OfType<View>()
                        .Last(v => v.GestureRecognizers.Any() && StartTests.Texts(v).Contains("45.508740 N, 73.554020 W"));
                    position.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(position);
                });
                // The geo: URI keeps the signed coordinates, e.g. -73.55402, unlike the text shown
                // on the page.
                Assert.True(_phone.WaitFor(() => Android.App.Application.OutsideIntents.Skip(before)
                    .Any(i => i.Intent.Action == Android.Content.Intent.ActionView && i.Intent.Data.ToString().StartsWith("geo:45.50874,-73.55402")), 10), "the map does not open");
            }
            finally
            {
                Geolocation.CurrentLocation = null;
            }

            _phone.ToDisconnectedView();
        }
    }
}
