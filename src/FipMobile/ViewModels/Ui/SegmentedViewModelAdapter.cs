/*
 * Binds a two-segment control, live video and measurement, to a tab view model in both directions.
 * Changes from the tab view model retitle the segments, enable or disable them and move the
 * selection. When the adapter's own UpdateCount notification arrives, a selection change becomes a
 * GoToLiveVideo or GoToLastMeasurement call. A cached flag holding the last known live-video
 * selection stops navigation calls when nothing has changed.
 */
using System;
using System.ComponentModel;
using FipApp.ViewModels;

namespace FipMobile.ViewModels.Ui
{
    class SegmentedViewModelAdapter : SegmentedViewModel
    {
        private readonly FipTabViewModel _viewModel;
        private readonly Segment _liveVideoSegment;
        private readonly Segment _measurementSegment;
        private bool _liveVideoSelected;

        /// <summary>
        /// Both segments start disabled and unselected. _viewModel is assigned before any selection
        /// change so that CheckToChangeState can call it.
        /// </summary>
        public SegmentedViewModelAdapter(FipTabViewModel viewModel) : this(new Segment(viewModel.LiveVideoTabTitle), new Segment(viewModel.MeasureTabTitle))
        {
            _viewModel = viewModel;

            // Starting at true means an initial live-video view triggers no navigation, while an
            // initial Measure view triggers GoToLastMeasurement once the UpdateCount change
            // arrives.
            _liveVideoSelected = true;

            EnableSegment(_liveVideoSegment, true);
            EnableSegment(_measurementSegment, true);

            SelectActiveSegment(viewModel.SelectedView);

            _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
        }

        /// <summary>
        /// Keeps the segment references so the adapter can address them by instance. The array
        /// order puts live video at index 0 and measurement at index 1.
        /// </summary>
        protected SegmentedViewModelAdapter(Segment liveVideoSegment, Segment measurementSegment) : base(new[] { liveVideoSegment, measurementSegment })
        {
            _liveVideoSegment = liveVideoSegment;
            _measurementSegment = measurementSegment;
        }

        public void SelectLiveVideo()
        {
            ChangeSelectedSegment(_liveVideoSegment);
        }

        public void SelectMeasurement()
        {
            ChangeSelectedSegment(_measurementSegment);
        }

        /// <summary>
        /// Reacts only when the UpdateCount name comes through. ChangeSelectedSegment sets the
        /// selection flags before bumping the counter, so the check sees the new state.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == PropertyUpdateCount)
            {
                CheckToChangeState();
            }
        }

        private void CheckToChangeState()
        {
            // Nothing is done when the segment state matches the last known one, so repeated
            // notifications don't navigate again.
            if (_liveVideoSelected == _liveVideoSegment.Selected)
            {
                return;
            }
            
            if (_liveVideoSegment.Selected)
            {
                _liveVideoSelected = true;

                _viewModel.GoToLiveVideo();
            }
            else
            {
                _liveVideoSelected = false;

                _viewModel.GoToLastMeasurement();
            }
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == FipTabViewModel.PropertyLiveVideoTabTitle)
            {
                _liveVideoSegment.ChangeText(_viewModel.LiveVideoTabTitle);
            }
            else if (e.PropertyName == FipTabViewModel.PropertyMeasureTabTitle)
            {
                _measurementSegment.ChangeText(_viewModel.MeasureTabTitle);
            }
            else if (e.PropertyName == FipTabViewModel.PropertySelectedView)
            {
                SelectActiveSegment(_viewModel.SelectedView);
            }
            else if (e.PropertyName == FipTabViewModel.PropertyCanGoToLiveVideo)
            {
                // Disabling the selected live-video segment moves the selection to measurement if
                // that is enabled, and throws if it is not.
                EnableSegment(_liveVideoSegment, _viewModel.CanGoToLiveVideo);
            }
            else if (e.PropertyName == FipTabViewModel.PropertyCanGoToLastMeasurement)
            {
                EnableSegment(_measurementSegment, _viewModel.CanGoToLastMeasurement);
            }
        }

        private void SelectActiveSegment(FipTabViewModel.Views selectedView)
        {
            switch (selectedView)
            {
                case FipTabViewModel.Views.None:
                case FipTabViewModel.Views.Disconnected:
                case FipTabViewModel.Views.LiveVideo:
                case FipTabViewModel.Views.LiveVideoMpo:
                    EnableSegment(_measurementSegment, true);
                    ChangeSelectedSegment(_liveVideoSegment);
                    break;
                case FipTabViewModel.Views.ConnectionInProgress:
                case FipTabViewModel.Views.FirmwareUpdateInProgress:
                case FipTabViewModel.Views.CaptureInProgress:
                    // Live video is selected before measurement is disabled, so the segment being
                    // disabled is not the selected one and EnableSegment needs no replacement that
                    // could throw.
                    ChangeSelectedSegment(_liveVideoSegment);
                    EnableSegment(_measurementSegment, false);
                    break;
                case FipTabViewModel.Views.Capture:
                case FipTabViewModel.Views.CaptureMpo:
                case FipTabViewModel.Views.Measure:
                case FipTabViewModel.Views.MeasureMpo:
                    // Enabled first, so the segment being selected is never a disabled one.
                    EnableSegment(_measurementSegment, true);
                    ChangeSelectedSegment(_measurementSegment);
                    break;
                case FipTabViewModel.Views.AnalysisInProgress:
                    ChangeSelectedSegment(_liveVideoSegment);
                    EnableSegment(_measurementSegment, false);
                    break;
                case FipTabViewModel.Views.AnalysisInProgressMpo:
                    ChangeSelectedSegment(_liveVideoSegment);
                    EnableSegment(_measurementSegment, false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(selectedView), selectedView, null);
            }
        }
    }
}
