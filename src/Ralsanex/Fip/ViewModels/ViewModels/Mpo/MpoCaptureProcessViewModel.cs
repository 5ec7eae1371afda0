/*
 * Drives a three-section capture wizard for MPO connectors. Six steps alternate capture and wait
 * for the left, middle and right sections, and a hidden dummy step is used while the wizard is
 * inactive. The wizard is active only in live video with a three-capture connector configuration.
 * Capture-state changes move the active step: idle and done select a section on the connector,
 * busy shows the wait step, and disconnected or interrupted go back to the capture step.
 * SetActiveStep2 is the single place that marks steps, toggles their commands and pushes the
 * chosen section back to the connector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Mvvm;
using ProcessStepViewModel = Ralsanex.Fip.ViewModels.ViewModels.Mpo.ProcessStepViewModel;

namespace Ralsanex.Fip.ViewModels.ViewModels.Mpo
{
    public class MpoCaptureProcessViewModel : BaseViewModel
    {
        public static readonly string PropertyActiveStep = "ActiveStep";

        private ProcessStepViewModel _activeStep;
        private readonly IMeasureInfo _measureInfo;
        private readonly ProcessStepViewModel _inactiveStep;
        private readonly ProcessStepViewModel _leftCapture;
        private readonly ProcessStepViewModel _middleCapture;
        private readonly ProcessStepViewModel _rightCapture;
        private readonly ProcessStepViewModel _rightCaptureWait;
        private readonly ProcessStepViewModel _leftCaptureWait;
        private readonly ProcessStepViewModel _middleCaptureWait;
        /// <summary>
        /// Mirrors the last RefreshState outcome. Capture-state changes are ignored while it is
        /// false.
        /// </summary>
        private bool _active;
        private bool _inLiveVideo;

        public List<ProcessStepViewModel> Steps { get; private set; }

        public MpoCaptureProcessViewModel(IMeasureInfo measureInfo)
        {
            _measureInfo = measureInfo;

            _inactiveStep = ProcessStepViewModel.CreateDummyStep();
            _leftCapture = CreateCaptureStep(0);
            _middleCapture = CreateCaptureStep(1);
            _rightCapture = CreateCaptureStep(2);
            _leftCaptureWait = ProcessStepViewModel.CreateWaitStep();
            _middleCaptureWait = ProcessStepViewModel.CreateWaitStep();
            // Only the last wait step is hidden; the two earlier wait steps pass true through the
            // parameterless factory.
            _rightCaptureWait = ProcessStepViewModel.CreateWaitStep(false);
            Steps = new List<ProcessStepViewModel> { _leftCapture, _leftCaptureWait, _middleCapture, _middleCaptureWait, _rightCapture, _rightCaptureWait };

            // Picks the capture step matching the connector's selected section before listening
            // for changes.
            SynchronizeActiveStep();

            _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
        }

        public override void Dispose()
        {
            _measureInfo.PropertyChanged -= MeasureInfoOnPropertyChanged;
            base.Dispose();
        }

        public ProcessStepViewModel ActiveStep
        {
            get { return _activeStep; }
            private set { ChangeProperty(PropertyActiveStep, value, ref _activeStep); }
        }

        private ProcessStepViewModel CreateCaptureStep(int index)
        {
            var processStepViewModel = ProcessStepViewModel.CreateCaptureStep(index);
            // The command activates its own step and can run only while a different step is
            // active; SetActiveStep2 also enables or disables it through SetInterractionEnabled.
            processStepViewModel.SetActivateCommand(new DelegateCommand(() => SetActiveStep2(processStepViewModel), () => ActiveStep != processStepViewModel));
            return processStepViewModel;
        }

        private void MeasureInfoOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MeasureInfoBase.PropertyCaptureState)
            {
                if (_active)
                    RefreshActiveStep();
            }
            else if (e.PropertyName == MeasureInfoBase.PropertyTestConfig)
            {
                RefreshState();
            }
            else if (e.PropertyName == MeasureInfoBase.PropertySelectedSectionIndex)
            {
                SynchronizeActiveStep();
            }
        }

        private void RefreshActiveStep()
        {
            // The section being captured; 0, 1 and 2 map to the left, middle and right steps.
            var index = _measureInfo.CaptureParameters.Index;
            switch (_measureInfo.CaptureState)
            {
                case CaptureState.Idle:
                    // Idle and Done do not change ActiveStep directly. They set the connector's
                    // section, and the step follows through the SelectedSectionIndex notification
                    // if the connector raises it.
                    _measureInfo.Connector.SetActiveSection(index);
                    break;
                case CaptureState.Busy:
                    SetWaitStep(index);
                    break;
                case CaptureState.Done:
                    // Finishing section 0 requests section 1, and finishing section 1 requests
                    // section 2.
                    var nextSection = index + 1;
                    _measureInfo.Connector.SetActiveSection(nextSection);
                    break;
                case CaptureState.Disconnected:
                case CaptureState.Interrupted:
                    // Goes back to the capture step of the same section instead of its wait step.
                    SetActiveStep(index);
                    break;
            }
        }

        /// <summary>
        /// Indices outside 0 to 2 leave the active step unchanged; the same holds for SetWaitStep.
        /// </summary>
        private void SetActiveStep(int index)
        {
            switch (index)
            {
                case 0:
                    SetActiveStep2(_leftCapture);
                    break;
                case 1:
                    SetActiveStep2(_middleCapture);
                    break;
                case 2:
                    SetActiveStep2(_rightCapture);
                    break;
            }
        }

        private void SetWaitStep(int index)
        {
            switch (index)
            {
                case 0:
                    SetActiveStep2(_leftCaptureWait);
                    break;
                case 1:
                    SetActiveStep2(_middleCaptureWait);
                    break;
                case 2:
                    SetActiveStep2(_rightCaptureWait);
                    break;
            }
        }

        private void SynchronizeActiveStep()
        {
            foreach (var step in Steps)
            {
                // Wait and dummy steps have a null CaptureIndex and are skipped. If no capture
                // step matches, ActiveStep keeps its value.
                if (step.CaptureIndex != null && step.CaptureIndex == _measureInfo.Connector.SelectedSectionIndex)
                {
                    SetActiveStep2(step);
                    break;
                }
            }
        }

        private void SetActiveStep2(ProcessStepViewModel nextActiveStep)
        {
            // The equality guard avoids rework and stops re-entry when the SetActiveSection call
            // below leads back here through a section-change notification.
            if (this.ActiveStep == nextActiveStep)
                return;

            this.ActiveStep = nextActiveStep;
            if (this.ActiveStep == null)
                return;

            var index = Steps.IndexOf(nextActiveStep);
            for (var iStep = 0; iStep < Steps.Count; iStep++)
            {
                var step = Steps[iStep];
                if (iStep == index)
                {
                    step.SetInterractionEnabled(false);
                    step.StepStatus = ProcessStepStatus.Active;
                }
                else
                {
                    var isDone = iStep < index;
                    step.SetInterractionEnabled(isDone && !nextActiveStep.IsWaiting);
                    step.StepStatus = isDone ? ProcessStepStatus.Done : ProcessStepStatus.Todo;
                }
            }

            // Only capture steps push a section; wait and dummy steps leave the connector
            // untouched.
            if (ActiveStep.CaptureIndex != null)
                _measureInfo.Connector.SetActiveSection(ActiveStep.CaptureIndex.Value);
        }

        /// <summary>
        /// Caches the live-video flag so that the TestConfig notification path can reuse it.
        /// </summary>
        public void RefreshState(bool inLiveVideo)
        {
            _inLiveVideo = inLiveVideo;
            RefreshState();
        }

        private void RefreshState()
        {
            var activating = _inLiveVideo && _measureInfo.Connector.TestConfig != null && _measureInfo.Connector.TestConfig.Connector.IsThreeCapture();
            // Only transitions act. A config change that keeps the wizard active does not
            // resynchronize the steps.
            if (activating == _active)
                return;
            if (activating)
                SynchronizeActiveStep();
            else
                SetActiveStep2(_inactiveStep);
            _active = activating;
        }

        /// <summary>
        /// Returns to the current section's capture step before going Idle. If the wizard is
        /// active, the Idle notification then selects that same section on the connector.
        /// </summary>
        public void CancelCapture()
        {
            SetActiveStep(_measureInfo.CaptureParameters.Index);
            _measureInfo.CaptureState = CaptureState.Idle;
        }

        public void Reset()
        {
            // Selects the left section; ActiveStep follows only through the section-change
            // notification.
            _measureInfo.Connector.SetActiveSection(0);
        }
    }
}
