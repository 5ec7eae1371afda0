using System.Linq;
using System.Threading;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Xunit;

namespace FipMobile.Tests
{
    /// <summary>
    /// The probe API on the program's simulated probe (J01 detect and connect, J03 live video, J05 capture and analysis,
    /// J06 MPO): through the container CmaxApi.Initialize filled at the start, on the phone's temporary data folder.
    /// </summary>
    [Collection("phone")]
    public class ApiTests
    {
        private readonly Phone _phone;

        public ApiTests(Phone phone)
        {
            _phone = phone;
        }

        [Fact]
        public void TheSimulatedProbeIsFoundConnectsGivesLiveImagesAndAnMpoCaptureAlternatesPassAndFail()
        {
            _phone.ToDisconnectedView(); // the program lets the probe go first
            var api = CmaxApi.Current.Fip;
            var repository = CmaxApi.Current.Container.Get<ITestConfigRepository>();
            var fip = api.GetFips(FipFilter.FullScan).Single(f => f.SerialNumber == "WifiSimulator");
            var handle = api.Connect(new ConnectParameters(fip));
            var arrangement = repository.FiberArrangement;
            try
            {
                Assert.True(handle.IsValid);
                api.StartSampling(handle);
                api.StartLiveVideo(handle);
                api.SetAutoFocus(handle, true);
                Assert.True(SpinWait.SpinUntil(() => handle.Sample.FocusQuality == FocusLikeliness.OK, 10000), "no focus");
                api.SetAutoFocus(handle, false); // focused: each step captures at once instead of waiting for the probe's own capture
                Assert.True(api.GetImage(handle).ToDrawingImage().Width > 0);

                // The simulator's probe sees two rows of twelve fibers ("2[12]"), as the user picks it; "PF" alternates.
                repository.FiberArrangement = FiberArrangement.Mf2x12_24y;
                var testConfig = repository.TestConfigs.First(t => t.Name == "MF SM PC").Clone();
                testConfig.Connector = ConnectorType.Mf3Steps;
                api.SetAutoAnalysis(handle, true);
                api.SetTestConfig(handle, testConfig, new TestParameters());
                Assert.True(SpinWait.SpinUntil(() => handle.MeasureInfo.Connector.Sections.Count == 3, 10000), "no three-step connector");

                var capture = new CaptureParameters();
                for (var section = 0; section < 3; section++)
                {
                    capture = new CaptureParameters(section, false, false);
                    api.Capture(handle, capture);
                    Assert.True(SpinWait.SpinUntil(() => handle.MeasureInfo.CaptureState != CaptureState.CaptureInProgress && handle.MeasureInfo.CaptureState != CaptureState.Analysing, 10000));
                    handle.MeasureInfo.Connector.SetActiveSection(section + 1);
                }

                Assert.True(capture.CapturesCompleted);
                var results = capture.Measure.MeasureConnector.Fibers.Select(f => f.InspectionResult).ToArray();
                Assert.Equal(24, results.Length);
                Assert.Equal(Enumerable.Range(0, 24).Select(i => i % 2 == 0 ? InspectionResult.Pass : InspectionResult.Fail), results);
                Assert.Equal(Verdict.Fail, capture.Measure.Result);
            }
            finally
            {
                repository.FiberArrangement = arrangement;
                api.Disconnect(handle);
            }
        }
    }
}
