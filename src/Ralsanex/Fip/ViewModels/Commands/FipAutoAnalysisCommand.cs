/*
 * Toggles the probe's automatic analysis. The command's value comes from the probe controls.
 * Execute sends the value through the Fip API and persists it as InspectionAnalysis in the test
 * config repository. Status refresh, on enable-state and Refresh, sets Enabled from the API,
 * computes Active from magnification, focus, power save and value, and hides the command when the
 * static AnalysisConfigurationCanBeEnable check is true.
 */
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class FipAutoAnalysisCommand : FipAutoCommand<bool>
    {
        private readonly IMeasureInfo _measureInfo;
        private readonly ITestConfigRepository _testConfigRepository;

        public FipAutoAnalysisCommand(ConnectionInfo connectionInfo, SampleSubject sampleSubject, IMeasureInfo measureInfo, ITestConfigRepository testConfigRepository) : base(connectionInfo, sampleSubject)
        {
            _measureInfo = measureInfo;
            _testConfigRepository = testConfigRepository;
        }
        
        protected override void EnableState()
        {
            RefreshStatus();
        }

        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;
            
            var fipHandle = ConnectionInfo.FipHandle;
            CmaxApi.Current.Fip.SetAutoAnalysis(fipHandle, Value);
        
            // The repository is written and saved only when its stored flag differs from Value.
            if (_testConfigRepository.InspectionAnalysis != Value)
            {
                _testConfigRepository.InspectionAnalysis = Value;
                _testConfigRepository.Save();
            }
        }

        protected override void Refresh()
        {
            base.Refresh();
            RefreshStatus();
        }

        private void RefreshStatus()
        {
            var fipHandle = ConnectionInfo.FipHandle;
            if (fipHandle.Capability.SupportAutoAnalysis)
            {
                Enabled = CmaxApi.Current.Fip.CanChangeAutoAnalysis(fipHandle);
                // The expected magnification is X3 for three-capture connectors and X1 otherwise.
                // Active also needs Enabled, focus quality other than Bad, power save off and
                // Value true. For example, a three-capture connector at X1 stays inactive.
                var magnification = fipHandle.Connector.IsThreeCapture() ? Magnification.X3 : Magnification.X1;
                Active = Enabled && Magnification == magnification
                                 && fipHandle.Sample.FocusQuality != FocusLikeliness.Bad 
                                 && !fipHandle.Controls.PowerSaveMode && Value;
                // Hidden exactly when AnalysisConfigurationCanBeEnable returns true.
                Visible = !AnalysisConfigurationCanBeEnable(ConnectionInfo, _measureInfo);
                Text = Resources.Properties.Fip.Resources.AutoAnalysis;
                InError = false;
            }
            else
            {
                InvalidateCommand();
                // This branch runs only when auto analysis is unsupported, so it stores false in
                // the repository without saving it.
                _testConfigRepository.InspectionAnalysis = fipHandle.Capability.SupportAutoAnalysis;
            }
        }

        protected override void UpdateValueFromSample()
        {
            ChangeValue(ConnectionInfo.FipHandle.Controls.AutoAnalysis);
        }
        

        /// <summary>
        /// True when the probe reports polarity continuity compatibility and the measure's
        /// test-config connector is three-capture.
        /// </summary>
        public static bool AnalysisConfigurationCanBeEnable(ConnectionInfo connectionInfo, IMeasureInfo measureInfo)
        {
            var fipHandle = connectionInfo.FipHandle;
            var connector = measureInfo.Connector.TestConfig.Connector;
            return fipHandle.Compatibility.PolarityContinuity && connector.IsThreeCapture();
        }
        
    }
}
