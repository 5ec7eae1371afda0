/*
 * Extends the capture-in-progress view model with the last image captured by the scan-knob probe
 * controller.
 */
using FipApp.States;
using Ralsanex.Fip.ViewModels.Controllers;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;

namespace FipApp.ViewModels
{
    class ScanKnobCaptureInProgressViewModel : CaptureInProgressViewModel
    {
        public static readonly string PropertyLastCaptureImage = "LastCaptureImage";

        private readonly MfScanKnobProbeController _scanKnobProbeController;

        public ScanKnobCaptureInProgressViewModel
        (
            ApplicationStatesSubject applicationStates,
            IMeasureInfo measureInfo,
            MfScanKnobProbeController scanKnobProbeController
        ) : base(applicationStates, measureInfo)
        {
            _scanKnobProbeController = scanKnobProbeController;
            // Forwards the controller's change notification under this view model's own property
            // name, so bindings to LastCaptureImage refresh.
            ChainProperty(_scanKnobProbeController, MfScanKnobProbeController.PropertyLastCaptureImage, PropertyLastCaptureImage);
        }

        public ICmaxDrawable LastCaptureImage => _scanKnobProbeController.LastCaptureImage;
    }
}
