using System.Collections.Generic;
using FipApp.States;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;
using Xunit;

namespace FipMobile.Tests
{
    /// <summary>
    /// The application states the probe jobs move through: detection and connection (J01) to the live video, the
    /// capture button (J05) to the analysed result, disconnection (J02) back to Disconnected.
    /// </summary>
    [Collection("phone")]
    public class StatesTests
    {
        private readonly Phone _phone;

        public StatesTests(Phone phone)
        {
            _phone = phone;
        }

        [Fact]
        public void DetectionConnectCaptureAndDisconnectMoveTheApplicationStates()
        {
            _phone.ToDisconnectedView();
            var container = FipMobile.Droid.FipApplicationAndroid.Current.Container;
            var states = _phone.Ui(() => container.Get<ApplicationStatesSubject>());
            var tests = _phone.Ui(() => container.Get<TestsSubject>());
            var goToLiveVideo = _phone.Ui(() => container.Get<FipApp.ViewModels.FipTabViewModel>());
            var seen = new StatesRecorder();
            // The recorder is registered before connecting, so the first Disconnected state is
            // captured.
            _phone.Ui(() => states.RegisterObserver(seen));

            // Start live video connects the detected probe, which captures by itself.
            _phone.ConnectAndCapture();
            // Only the first three states are fixed. Any states between LiveVideo and the final
            // Capture are not checked.
            Assert.Equal(new[] { ApplicationState.Disconnected, ApplicationState.ConnectionInProgress, ApplicationState.LiveVideo }, seen.States.GetRange(0, 3));
            Assert.Equal(ApplicationState.Capture, seen.States[seen.States.Count - 1]);

            // Auto-capture off, the capture button captures from the live video.
            var autoCapture = _phone.Ui(() => container.Get<FipAutoCaptureCommand>());
            var connection = _phone.Ui(() => container.Get<Ralsanex.Fip.Models.Fip.ConnectionInfoBase>());
            _phone.Ui(() => { goToLiveVideo.GoToLiveVideo(); autoCapture.Value = false; });
            Assert.False(_phone.Ui(() => connection.FipHandle.Controls.AutoCapture));
            Assert.Equal(ApplicationState.LiveVideo, states.ApplicationState);
            // The shown measure is kept so the check below can prove that the capture makes a new
            // one.
            var shown = _phone.Ui(() => tests.MeasureTest.Measure);
            // Back on the live video the probe refocuses (ResetAutoFocusCommand), while its sample still holds the focus of
            // the last capture; the capture grades the focus of the probe's latest sample, so the button takes a tap once
            // three new samples in a row show the probe focused.
            var captureButton = _phone.Ui(() => container.Get<FipCaptureButtonCommand>());
            var sample = _phone.Ui(() => connection.FipHandle.Sample);
            // UpdateCount identifies new samples, so a sample that has not changed is never
            // counted twice.
            int lastSample = _phone.Ui(() => sample.UpdateCount), focusedSamples = 0;
            Assert.True(_phone.WaitFor(() =>
            {
                if (sample.UpdateCount != lastSample)
                {
                    lastSample = sample.UpdateCount;
                    // Any unfocused or still-focusing sample resets the count. Three focused
                    // samples are needed in a row.
                    focusedSamples = !sample.AutoFocusInProgress && sample.FocusQuality != Ralsanex.Fip.Models.FocusLikeliness.OutOfFocus ? focusedSamples + 1 : 0;
                }

                return focusedSamples >= 3 && captureButton.CanExecute(null);
            }, 20), "the capture button is not enabled on a focused probe");
            _phone.Ui(() => captureButton.Execute(null));
            Assert.True(_phone.WaitFor(() => states.ApplicationState == ApplicationState.Capture, 30), "the capture button does not capture");
            Assert.NotSame(shown, _phone.Ui(() => tests.MeasureTest.Measure));
            Assert.Equal(Verdict.Pass, _phone.Ui(() => tests.MeasureTest.Measure.Result));

            // Back to the live video with auto-capture on again (the probe keeps it for the next connection), the probe is let go.
            _phone.Ui(() => { goToLiveVideo.GoToLiveVideo(); autoCapture.Value = true; });
            Assert.True(_phone.WaitFor(() => connection.FipHandle.Controls.AutoCapture, 10));
            _phone.Ui(() =>
            {
                // The program goes to the live video before disconnecting, since the test may
                // still be on a result.
                goToLiveVideo.GoToLiveVideo();
                container.Get<DisconnectCommand>().Execute(null);
            });
            Assert.True(_phone.WaitFor(() => states.ApplicationState == ApplicationState.Disconnected, 30), "no Disconnected state");
            // The recorder is unregistered so that later tests in the shared collection do not
            // feed it.
            _phone.Ui(() => states.UnregisterObserver(seen));
        }

        private sealed class StatesRecorder : IStatesObserver
        {
            public List<ApplicationState> States { get; } = new List<ApplicationState>();

            public void SubjectChange(ApplicationStates modifications)
            {
                // Repeats in a row are dropped. For example, LiveVideo, LiveVideo, Capture is
                // recorded as LiveVideo, Capture.
                if (States.Count == 0 || States[States.Count - 1] != modifications.ApplicationState)
                {
                    States.Add(modifications.ApplicationState);
                }
            }
        }
    }
}
