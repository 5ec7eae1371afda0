/*
 * Opens the analysis configuration modal page and keeps its Enabled flag in line with
 * FipAutoAnalysisCommand.AnalysisConfigurationCanBeEnable for the current connection and measure
 * info. The check re-runs when the measure info reports a TestConfig change and whenever the base
 * asks for EnableState.
 */
using System.ComponentModel;
using FipApp.States;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;

using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipApp.Commands
{
    class OpenAnalysisConfigurationPageCommand : OpenModalPageCommand
    {
        private readonly ConnectionInfo _connectionInfo;
        private readonly IMeasureInfo _measureInfo;

        public OpenAnalysisConfigurationPageCommand(ApplicationStatesSubject applicationStates, ConnectionInfo connectionInfo, IMeasureInfo measureInfo)
            : base(applicationStates, ModalState.AnalysisConfiguration, Resources.AnalysisConfiguration)
        {
            _connectionInfo = connectionInfo;
            _measureInfo = measureInfo;

            _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
        }

        private void MeasureInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other measure-info property changes leave Enabled untouched.
            if (e.PropertyName == MeasureInfoBase.PropertyTestConfig)
            {
                RefreshStatus();
            }
        }

        protected override void EnableState()
        {
            RefreshStatus();
        }

        public void RefreshStatus()
        {
            // Enabled takes the rule's result directly, true or false, on every refresh.
            Enabled = FipAutoAnalysisCommand.AnalysisConfigurationCanBeEnable(_connectionInfo, _measureInfo);
        } 
    }
}
