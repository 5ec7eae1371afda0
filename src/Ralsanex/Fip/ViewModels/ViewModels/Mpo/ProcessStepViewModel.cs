/*
 * Represents one step of the capture wizard. It is either a capture step tied to a section index,
 * a wait step showing the capture-in-progress text, or a hidden dummy step. The constructor is
 * protected, so instances come from the static factories or from subclasses. The owner sets
 * StepStatus, supplies the activate command and turns it on or off through SetInterractionEnabled.
 */
using Ralsanex.Fip.Resources.Properties;
using Ralsanex.Mvvm;
using System.Windows.Input;

namespace Ralsanex.Fip.ViewModels.ViewModels.Mpo
{
    public class ProcessStepViewModel : BaseViewModel
    {
        public const string PropertyStepStatus = "StepStatus";
        public const string PropertyIsWaiting = "IsWaiting";
        public const string PropertyInstructions = "Instructions";
        public const string PropertyIsVisible = "IsVisible";

        private bool _isWaiting;
        private bool _isVisible;
        private string _instructions;
        private ProcessStepStatus _stepStatus;
        private DelegateCommand _activateCommand;

        /// <summary>
        /// Set only by CreateCaptureStep. A null value marks wait and dummy steps, which
        /// MpoCaptureProcessViewModel skips when matching sections.
        /// </summary>
        public int? CaptureIndex { get; private set; }

        /// <summary>
        /// Null until SetActivateCommand is called; MpoCaptureProcessViewModel gives a command only
        /// to capture steps.
        /// </summary>
        public ICommand ActivateCommand
        {
            get { return _activateCommand; }
        }

        protected ProcessStepViewModel(string instructions, bool isWaiting, bool isVisible)
        {
            Instructions = instructions;
            IsWaiting = isWaiting;
            IsVisible = isVisible;
        }

        public ProcessStepStatus StepStatus
        {
            get { return _stepStatus; }
            set { ChangeProperty(PropertyStepStatus, value, ref _stepStatus); }
        }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            private set { ChangeProperty(PropertyIsWaiting, value, ref _isWaiting); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            private set { ChangeProperty(PropertyIsVisible, value, ref _isVisible); }
        }

        public void SetActivateCommand(DelegateCommand activateCommand)
        {
            _activateCommand = activateCommand;
        }

        /// <summary>
        /// Does nothing for steps without a command, so the owner can toggle every step in one
        /// loop.
        /// </summary>
        public void SetInterractionEnabled(bool enable)
        {
            if (_activateCommand != null)
                _activateCommand.ChangeCanExecute(enable);
        }

        public string Instructions
        {
            get { return _instructions; }
            private set { ChangeProperty(PropertyInstructions, value, ref _instructions); }
        }

        public static ProcessStepViewModel CreateCaptureStep(int index)
        {
            // Capture steps are visible, not waiting, and have empty instructions.
            return new ProcessStepViewModel(string.Empty, false, true) { CaptureIndex = index };
        }

        /// <summary>
        /// Defaults to a visible wait step.
        /// </summary>
        public static ProcessStepViewModel CreateWaitStep()
        {
            return CreateWaitStep(true);
        }

        public static ProcessStepViewModel CreateWaitStep(bool isVisible)
        {
            return new ProcessStepViewModel(Ralsanex.Fip.Resources.Properties.Fip.Resources.CaptureInProgress, true, isVisible);
        }

        public static ProcessStepViewModel CreateDummyStep()
        {
            // The hidden, non-waiting placeholder used while the wizard is inactive.
            return new ProcessStepViewModel("dummy", false, false);
        }
    }
}
