using System.Linq;
using FipApp.States;
using Xamarin.Forms;
using Xunit;

namespace FipMobile.Tests
{
    /// <summary>
    /// The probe jobs on the simulated probe, from the main screen: connect and live video (J01, J03), disconnect (J02).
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
        public void StartLiveVideoConnectsTheSimulatedProbeAndStopDisconnectsIt()
        {
            _phone.PassDisclosure();
            var states = _phone.Ui(() => FipMobile.Droid.FipApplicationAndroid.Current.Container.Get<ApplicationStatesSubject>());
            Assert.True(_phone.WaitFor(() => StartTests.Texts(Application.Current.VisiblePage).Contains("Start live video"), 30), "no Start live video button");

            _phone.Ui(() => StartTests.TapButton("Start live video"));
            Assert.True(_phone.WaitFor(() => AnswerFirmwareQuestion() || states.ApplicationState == ApplicationState.LiveVideo, 30), "the probe does not connect");
            Assert.True(_phone.WaitFor(() => states.ApplicationState == ApplicationState.LiveVideo, 30), "no live video");
            Assert.True(_phone.WaitFor(() => StartTests.Texts(Application.Current.VisiblePage).Contains("capture.png"), 10), "the live video view has no capture button");

            _phone.Ui(() => StartTests.TapButton("stop.png"));
            Assert.True(_phone.WaitFor(() => states.ApplicationState == ApplicationState.Disconnected, 30), "the probe does not disconnect");
            Assert.True(_phone.WaitFor(() => StartTests.Texts(Application.Current.VisiblePage).Contains("Start live video"), 30), "the disconnected view does not come back");
        }

        /// <summary>
        /// The simulated probe's firmware is older than the program's: the update it recommends is declined.
        /// </summary>
        private static bool AnswerFirmwareQuestion()
        {
            var alert = Page.PendingAlerts.FirstOrDefault(a => a.Choices.Contains("Cancel"));
            alert?.Answer("Cancel");
            return false;
        }
    }
}
