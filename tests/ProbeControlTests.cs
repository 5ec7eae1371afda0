/*
 * Drives the simulated probe through three jobs on the shared phone fixture: auto-focus switched
 * off and on in live video, the firmware update the program offers, and the autonomous probe
 * toolbar item. Each test connects through the Phone helpers and checks the probe's controls,
 * samples or the simulator's own record. It then brings the application back to the disconnected
 * state, so the next test in the "phone" collection starts from the same point. Container and UI
 * reads go through Phone.Ui or WaitFor, which run them on the pumped UI thread.
 */
using System.Linq;
using FipApp.States;
using Ralsanex.Fip.Api.Fip.Simulator;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.ViewModels.Commands;
using Xamarin.Forms;
using Xunit;

namespace FipMobile.Tests
{
    /// <summary>
    /// The probe jobs around the capture, on the simulated probe: its controls (J04), the firmware update the program
    /// recommends (J25) and the autonomous mode (J26).
    /// </summary>
    [Collection("phone")]
    public class ProbeControlTests
    {
        private readonly Phone _phone;

        public ProbeControlTests(Phone phone)
        {
            _phone = phone;
        }

        /// <summary>
        /// Resolved from the static container on each read, so these are read only inside Ui or
        /// WaitFor, as every use here does.
        /// </summary>
        private static ApplicationStatesSubject States => Phone.Get<ApplicationStatesSubject>();

        private static ConnectionInfoBase Connection => Phone.Get<ConnectionInfoBase>();

        [Fact]
        public void AutoFocusOffStopsTheProbesFocusingAndOnRunsItAgainAsItsSamplesShow()
        {
            _phone.ConnectAndCapture();
            var autoCapture = _phone.Ui(() => Phone.Get<FipAutoCaptureCommand>());
            var autoFocus = _phone.Ui(() => Phone.Get<FipAutoFocusCommand>());
            // Auto-capture goes off first so that the focus run below ends in live video rather
            // than in a new capture, as the state check after it expects.
            _phone.Ui(() => { Phone.Get<GoToLiveVideoCommand>().Execute(null); autoCapture.Value = false; });

            _phone.Ui(() => autoFocus.Value = false);
            Assert.False(_phone.Ui(() => Connection.FipHandle.Controls.AutoFocus));
            // The control is asserted at once, while the sample flag is polled, because the
            // samples change only as the probe reports back.
            Assert.True(_phone.WaitFor(() => !Connection.FipHandle.Sample.AutoFocusInProgress, 10), "the probe keeps focusing");

            // The probe starts focusing (its processing state in the samples) and ends at its best focus; no capture follows.
            _phone.Ui(() => autoFocus.Value = true);
            Assert.True(_phone.WaitFor(() => Connection.FipHandle.Sample.AutoFocusInProgress, 10), "the probe does not focus");
            Assert.True(_phone.WaitFor(() => !Connection.FipHandle.Sample.AutoFocusInProgress, 20), "the probe's focus does not end");
            Assert.True(_phone.Ui(() => Connection.FipHandle.Controls.AutoFocus && Connection.FipHandle.Controls.AutoCenter));
            Assert.Equal(ApplicationState.LiveVideo, _phone.Ui(() => States.ApplicationState));

            // Auto-capture back on before the probe is let go, so that the probe keeps it for the next connection.
            _phone.Ui(() => autoCapture.Value = true);
            Assert.True(_phone.WaitFor(() => Connection.FipHandle.Controls.AutoCapture, 10));
            Disconnect();
        }

        [Fact]
        public void TheRecommendedFirmwareUpdateAcceptedUpdatesTheProbeWhichThenReportsTheNewVersion()
        {
            // The simulator's configuration entry is the probe's own record: the update writes its
            // new version there, so it starts null here.
            var probe = SimulationEnvironment.SimulationConfig.Fips.Single(f => f.SerialNumber == "WifiSimulator");
            Assert.Null(probe.UpdatedFirmwareVersion);
            _phone.ToDisconnectedView();
            _phone.Ui(() => StartTests.TapButton("Start live video"));
            Assert.True(_phone.WaitFor(() => Page.PendingAlerts.Any(a => a.Title.Contains("Firmware") && a.Choices.Contains("OK")), 30), "no firmware update question");
            _phone.Ui(() => Page.PendingAlerts.First().Answer("OK"));
            Assert.True(_phone.WaitFor(() => States.ApplicationState == ApplicationState.FirmwareUpdateInProgress, 10), "no firmware update");

            // The update ends (the program waits for the probe to restart) with the probe let go and connected again by itself.
            Assert.True(_phone.WaitFor(() => probe.UpdatedFirmwareVersion != null && States.ApplicationState == ApplicationState.Capture, 90), "the updated probe is not connected again");
            // The probe ends at the highest version the program supports, both as a string in the
            // simulator's record and in the descriptor of the reconnected handle.
            Assert.Equal(WiFiFirmwareValidatorBase.MaxFirmwareVersionSupported.ToString(), probe.UpdatedFirmwareVersion);
            Assert.Equal(WiFiFirmwareValidatorBase.MaxFirmwareVersionSupported, _phone.Ui(() => Connection.FipHandle.Descriptor.FirmwareVersion));
            // The reconnection must raise no further question, such as a second update offer.
            Assert.Empty(Page.PendingAlerts);
            Disconnect();
        }

        [Fact]
        public void TheAutonomousProbeButtonSetsTheProbeAutonomousAndLetsItGo()
        {
            var probe = SimulationEnvironment.SimulationConfig.Fips.Single(f => f.SerialNumber == "WifiSimulator");
            _phone.ConnectAndCapture();
            _phone.Ui(() => Phone.Get<GoToLiveVideoCommand>().Execute(null));
            try
            {
                // The flag is read straight from the simulator's record, so this read needs no Ui
                // call.
                Assert.False(probe.RunAutonomously);
                _phone.Ui(() => Application.Current.VisiblePage.ToolbarItems.Single(t => t.Text == "Autonomous probe").Activate());
                Assert.True(_phone.WaitFor(() => !Connection.FipHandleIsValid() && States.ApplicationState == ApplicationState.Disconnected, 30), "the probe is not let go");
                Assert.True(probe.RunAutonomously);
            }
            finally
            {
                // Out of autonomous mode again (on the probe itself) for the other tests.
                probe.RunAutonomously = false;
            }

            // This wait comes after the finally, so the probe is already out of autonomous mode
            // before the disconnected view is awaited.
            Assert.True(_phone.WaitFor(() => StartTests.CanTap("Start live video"), 30), "Start live video does not take a tap");
        }

        /// <summary>
        /// GoToLiveVideo runs only when the disconnect leaves the application outside the
        /// disconnected state, for example on a capture result.
        /// </summary>
        private void Disconnect()
        {
            _phone.Ui(() => Phone.Get<DisconnectCommand>().Execute(null));
            Assert.True(_phone.WaitFor(() => !Connection.FipHandleIsValid(), 30), "the probe does not disconnect");
            if (_phone.Ui(() => States.ApplicationState != ApplicationState.Disconnected))
            {
                _phone.Ui(() => Phone.Get<GoToLiveVideoCommand>().Execute(null));
            }

            Assert.True(_phone.WaitFor(() => States.ApplicationState == ApplicationState.Disconnected, 10), "the live view does not come back");
        }
    }
}
