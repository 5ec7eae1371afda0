/*
 * Drives probe capture for MF connectors. It shows or hides the multifiber overlay on live video
 * according to the user preference, and allows capture only at the MF 10X magnification. Fibers
 * are captured one at a time. After each capture the image is stored and the selection moves to
 * the next fiber that still needs inspection. The capture at the last valid index instead runs the
 * MF process command.
 */
namespace Ralsanex.Fip.ViewModels.Controllers
{
    using System.Linq;
    using Ralsanex.Fip.Api;
    using Ralsanex.Fip.Device;
    using Ralsanex.Fip.Extensions;
    using Ralsanex.Fip.Models;
    using Ralsanex.Fip.Models.Fip;
    using Ralsanex.Fip.Models.Measures;
    using Ralsanex.Fip.Models.Tests;
    using Ralsanex.Fip.Models.UserPreferences;
    using Ralsanex.Fip.ViewModels.Commands;
    using Ralsanex.Fip.ViewModels.Services;
    using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
    using Ralsanex.Fip.ViewModels.ViewModels.Mpo;

    public class MfScanKnobProbeController : SfProbeController
    {
        public static readonly string PropertyLastCaptureImage = "LastCaptureImage";

        private readonly UserPreferencesModel _userPreferences;
        private readonly SelectableMpoConnectorViewModel _selectableMpoConnectorViewModel;
        private readonly FipMfProcessCommand _fipMfProcessCommand;
        private ICmaxDrawable _lastCaptureImage;

        public MfScanKnobProbeController(
            CommandFactory commandFactory,
            IConnectionService connectionService,
            UserPreferencesModel userPreferences,
            SampleSubject sampleSubject,
            IMeasureInfo measureInfo,
            SelectableMpoConnectorViewModel selectableMpoConnectorViewModel,
            FipMfProcessCommand fipMfProcessCommand)
            : base(ConnectorType.Mf, commandFactory, connectionService, sampleSubject, measureInfo)
        {
            _userPreferences = userPreferences;
            _selectableMpoConnectorViewModel = selectableMpoConnectorViewModel;
            _fipMfProcessCommand = fipMfProcessCommand;
        }

        /// <summary>
        /// After the base class switches tests, the overlay follows the user preference while a
        /// test is loaded and is hidden when there is none.
        /// </summary>
        public override void ChangeTest(FipTest currentTest, bool forceApplyParameters)
        {
            base.ChangeTest(currentTest, forceApplyParameters);
            if (CurrentTest != null)
            {
                DisplayMfOverlay();
            }
            else
            {
                DisplayMfOverlay(false);
            }
        }

        /// <summary>
        /// The overlay is reapplied each time live video starts. A failed start returns false and
        /// leaves the overlay alone.
        /// </summary>
        public override bool StartLiveVideo()
        {
            if (!base.StartLiveVideo())
            {
                return false;
            }
            DisplayMfOverlay();
            return true;
        }

        private void DisplayMfOverlay()
        {
            DisplayMfOverlay(_userPreferences.IncludeMultiFiberOverlay);
        }

        /// <summary>
        /// Does nothing without a valid device handle. The overlay call is sent only when the
        /// handle reports an MF connector.
        /// </summary>
        private void DisplayMfOverlay(bool display)
        {
            FipHandle handle;
            if (!GetValidHandle(out handle))
            {
                return;
            }
            if (handle.Connector == ConnectorType.Mf)
            {
                CmaxApi.Current.Fip.DisplayMfOverlay(handle, display);
            }
        }

        public override bool CanCapture(FipSample sample)
        {
            if (!base.CanCapture(sample))
            {
                return false;
            }
            // Beyond the base checks, capture requires the MF 10X magnification on the connected
            // handle.
            return (ConnectionService.ConnectionInfo.FipHandle.Controls.Magnification == Magnification.Mf10X);
        }

        /// <summary>
        /// Returns true only when this capture triggered processing of the whole set. An
        /// intermediate capture returns false after advancing to the next fiber. A failed capture
        /// returns false and leaves the selection unchanged.
        /// </summary>
        public override bool Capture(bool fromProbeButton)
        {
            int currentIndex = MeasureInfo.Connector.SelectedFiberIndex;
            FiberArrangement fiberArrangement = MeasureInfo.Connector.TestConfig.FiberArrangement;
            // Processing is requested only for the arrangement's last valid index. For example,
            // with last valid index 11, capturing index 11 sets processOnLastSave and capturing
            // index 5 does not.
            bool processOnLastSave = (currentIndex == fiberArrangement.GetLastValidIndex());
            var captureParameters = new CaptureParameters(currentIndex, processOnLastSave, _userPreferences.StopOnFirstFail, false);
            if (!Capture(captureParameters))
            {
                return false;
            }
            // The fiber is read back after capture so that LastCaptureImage holds the image just
            // stored on it.
            MpoFiber fiber = MeasureInfo.Connector.GetSelectedFiber();
            LastCaptureImage = fiber.ImageCapture;
            if (!processOnLastSave)
            {
                SelectNextValidFiberIndex(currentIndex, fiberArrangement);
                return false;
            }
            _fipMfProcessCommand.Execute(null);
            return true;
        }

        /// <summary>
        /// Scans forward from the fiber after currentIndex. It selects the first fiber that is not
        /// excluded, not yet inspected and not canceled. If none qualifies, the selection stays
        /// where it was.
        /// </summary>
        private void SelectNextValidFiberIndex(int currentIndex, FiberArrangement fiberArrangement)
        {
            int[] excludedIndexes = fiberArrangement.GetExcludedIndexes();
            int fibersCount = fiberArrangement.GetFibersCount();
            for (int i = ++currentIndex; i < fibersCount; i++)
            {
                MpoFiber fiber = MeasureInfo.Connector.Fibers.GetFiber(i);
                // Excluded entries are matched against i + 1, so they are one-based positions
                // while i is zero-based. For example, with excluded {4} and currentIndex 2, i = 3
                // is skipped and i = 4 is checked next.
                if (!excludedIndexes.Contains(i + 1) && fiber.InspectionResult == InspectionResult.NotInspected && fiber.State != FiberState.Canceled)
                {
                    // The chosen fiber is marked Capturing and the index is written on the
                    // connector model. The selectable connector view model is then told explicitly
                    // that its selected index changed.
                    fiber.State = FiberState.Capturing;
                    MeasureInfo.Connector.SelectedFiberIndex = i;
                    _selectableMpoConnectorViewModel.RaiseSelectedIndexPropertyChanged();
                    break;
                }
            }
        }

        /// <summary>
        /// Always reports that no capture state change took place.
        /// </summary>
        public override bool ChangeCaptureState()
        {
            return false;
        }

        #region Properties

        public ICmaxDrawable LastCaptureImage
        {
            get { return _lastCaptureImage; }
            private set { ChangeProperty(PropertyLastCaptureImage, value, ref _lastCaptureImage); }
        }

        #endregion Properties
    }
}
