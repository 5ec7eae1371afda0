/*
 * Overlays the fiber live video with a full-size view that fades in while the MPO capture
 * process's active step is waiting and fades out otherwise. It subscribes to the capture view
 * model in the constructor and unsubscribes when disposed.
 */
using System.ComponentModel;
using FipMobile.ViewExtension;
using FipMobile.UiNew.LiveVideo;
using FipMobile.UiNew.Pages;
using FipMobile.Ui.Controls.LiveVideo;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Xamarin.Forms;
using Rectangle = Xamarin.Forms.Rectangle;

namespace FipMobile.UiNew.Mpo
{
    internal class MpoFiberLiveVideoView : FiberLiveVideoView
    {
        private readonly MpoCaptureProcessViewModel _captureProcessViewModel;
        private readonly CaptureInProgressOverlayView _captureInProgressView;

        public MpoFiberLiveVideoView(LiveVideoView liveVideoView, ProbeControlsView probeControlsView, ProbeCaptureButtonView probeButtonsView, MpoCaptureProcessViewModel captureProcessViewModel)
            : base(liveVideoView, probeButtonsView, probeControlsView)
        {
            _captureProcessViewModel = captureProcessViewModel;

            _captureInProgressView = new CaptureInProgressOverlayView();
            // A 1 ms fade to zero opacity makes the overlay start hidden while staying in the
            // layout.
            _captureInProgressView.FadeTo(0, 1);

            _captureProcessViewModel.PropertyChanged += OnCaptureProcessPropertyChanged;

            // Proportional bounds 0,0,1,1 with all flags stretch the overlay over the whole view.
            Children.Add(_captureInProgressView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
        }

        /// <summary>
        /// Returns early if already disposed; otherwise detaches the handler before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _captureProcessViewModel.PropertyChanged -= OnCaptureProcessPropertyChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Only ActiveStep changes matter; the overlay fades over 300 ms to match its IsWaiting
        /// flag.
        /// </summary>
        private void OnCaptureProcessPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == MpoCaptureProcessViewModel.PropertyActiveStep)
            {
                ShowCaptureProgress(_captureProcessViewModel.ActiveStep.IsWaiting);
            }
        }

        private void ShowCaptureProgress(bool show)
        {
            _captureInProgressView.FadeTo(show ? 1 : 0, 300);
        }
    }
}
