/*
 * Exposes a localized description of the ongoing work: the analysis text while the application is
 * analyzing, the capture text while it is capturing, and null in any other state. The text is
 * computed once at construction and again whenever the measure info reports a capture-state
 * change. It reads the application state but does not subscribe to it. Dispose detaches the
 * handler.
 */
using System.ComponentModel;
using FipApp.States;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Mvvm;

namespace FipApp.ViewModels
{
    internal class CaptureInProgressViewModel : BaseViewModel
    {
        public static readonly string PropertyDescription = "Description";

        private readonly ApplicationStatesSubject _applicationStates;
        private readonly IMeasureInfo _measureInfo;
        private string _description;

        public string Description
        {
            get => _description;
            private set => this.ChangeProperty(PropertyDescription, value, ref _description);
        }

        public CaptureInProgressViewModel(ApplicationStatesSubject applicationStates, IMeasureInfo measureInfo)
        {
            _applicationStates = applicationStates;
            _measureInfo = measureInfo;
            // Computed before the handler is attached, so Description has a value from the start.
            RefreshCaptureStateChange();
            _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
        }

        private void MeasureInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MeasureInfoBase.PropertyCaptureState)
            {
                RefreshCaptureStateChange();
            }
        }

        private void RefreshCaptureStateChange()
        {
            Description = CreateDescription();
        }

        private string CreateDescription()
        {
            // Checked before the capture state.
            if (_applicationStates.ApplicationState == ApplicationState.AnalysisInProgress)
            {
                return Resources.AnalysisInProgress;
            }

            return _applicationStates.ApplicationState == ApplicationState.CaptureInProgress 
                ? Resources.CaptureInProgress 
                : default;
        }

        public override void Dispose()
        {
            // Without this the measure info would keep a reference to this view model and keep
            // calling it after disposal.
            _measureInfo.PropertyChanged -= MeasureInfoOnPropertyChanged;
            base.Dispose();
        }
    }
}
