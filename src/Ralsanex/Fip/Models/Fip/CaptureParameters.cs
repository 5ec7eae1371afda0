/*
 * Holds the options and progress of one capture request for a device handle. InitializeCapture
 * attaches the object to the handle's measure info and picks a path by connector. MPO8 and MPO12
 * go through a three-capture sequence indexed by Index. Every other connector is a single capture
 * that is complete at once. ValidateAllSectionsCaptured later marks a multi-section capture as
 * finished once every connector section reports its capture completed. Cancel only takes effect
 * after one of these paths has set CanCancel.
 */
using System;
using System.Linq;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Fip
{
    public class CaptureParameters
    {
        public bool AnalysisRequest { get; private set; }
        public ITestConfig TestConfig { get; private set; }
        public bool PauseVideo { get; private set; }
        public bool FlashProbeLed { get; private set; }
        public bool CapturesCompleted { get; private set; }
        public int Index { get; private set; }
        public bool CanCancel { get; private set; }
        public bool Cancelled { get; private set; }
        public ICmaxMeasure Measure { get; set; }
        public bool StopOnFirstFail { get; private set; }
        public bool HighResolution { get; private set; }

        /// <summary>
        /// Defaults: index 0, video paused, no stop on first fail, normal resolution.
        /// </summary>
        public CaptureParameters()
            : this(0, true, false, false)
        {
            
        }

        public CaptureParameters(int index, bool stopOnFirstFail, bool highResolution)
            : this(index, true, stopOnFirstFail, highResolution)
        {
        }

        public CaptureParameters(int index, bool pauseVideo, bool stopOnFirstFail, bool highResolution)
        {
            Index = index;
            PauseVideo = pauseVideo;
            Cancelled = false;
            StopOnFirstFail = stopOnFirstFail;
            HighResolution = highResolution;
        }

        /// <summary>
        /// This does nothing unless CanCancel was set by the autofocus branch of
        /// InitializeMfThreeCapture or by ValidateAllSectionsCaptured.
        /// </summary>
        public void Cancel()
        {
            if (CanCancel)
            {
                Cancelled = true;
            }
        }

        public void InitializeCapture(FipHandle handle, out bool autoCaptureRequest)
        {
            autoCaptureRequest = false;
            TestConfig = handle.TestConfig;
            // The handle's measure info keeps a reference to this object, so later steps can read
            // the same parameters through the handle.
            handle.MeasureInfo.CaptureParameters = this;

            switch (handle.Connector)
            {
                case ConnectorType.Mpo12:
                case ConnectorType.Mpo8:
                    InitializeMfThreeCapture(handle, out autoCaptureRequest);
                    break;
                default:
                    InitializeSfCapture(handle);
                    break;
            }
        }

        /// <summary>
        /// LED flashing is off on mobile platforms. For MPO connectors it depends on
        /// CapturesCompleted, so callers must set that flag first. Any connector not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private bool CanFlashProbeLed(FipHandle handle)
        {
            if(RunningDevice.Current.PlatformType.IsMobile())
            {
                return false;
            }

            switch (handle.Connector)
            {
                case ConnectorType.SmPc:
                case ConnectorType.MmPc:
                    return true;
                case ConnectorType.SmUpc:
                    return false;
                case ConnectorType.Mpo12:
                case ConnectorType.Mpo8:
                    return CapturesCompleted;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void InitializeSfCapture(FipHandle handle)
        {
            CapturesCompleted = true;
            AnalysisRequest = handle.Controls.AutoAnalysis;
            FlashProbeLed = CanFlashProbeLed(handle);
            handle.MeasureInfo.CaptureState = CaptureState.CaptureInProgress;
        }

        private void InitializeMfThreeCapture(FipHandle handle, out bool autoCaptureRequest)
        {
            autoCaptureRequest = false;
            // Indexes 0, 1 and 2 are still captures to take, and any index above 2 means the
            // sequence is finished.
            CapturesCompleted = Index > 2;
            AnalysisRequest = handle.Controls.AutoAnalysis;
            FlashProbeLed = CanFlashProbeLed(handle);

            // Once finished, the method returns early and the handle's capture state is left
            // untouched.
            if (CapturesCompleted)
            {
                return;
            }

            handle.MeasureInfo.CaptureState = CaptureState.CaptureInProgress;

            var section = handle.MeasureInfo.Connector.GetSectionByIndex(Index);
            // Autofocus is requested only once per section. The section's AutoFocusRequest flag
            // stops a second request, and the out flag tells the caller to start the automatic
            // capture.
            if (handle.Controls.AutoFocus && handle.Capability.SupportAutoFocus && !section.AutoFocusRequest)
            {
                CanCancel = true;
                section.AutoFocusRequest = true;
                autoCaptureRequest = true;
            }
            else
            {
                // Without autofocus the capture cannot be cancelled and the video is not paused,
                // which overrides the constructor's PauseVideo value.
                CanCancel = false;
                PauseVideo = false;
            }
        }

        public bool ValidateAllSectionsCaptured(IMeasureInfo measureInfo)
        {
            if (CapturesCompleted)
            {
                return true;
            }

            // All returns true on an empty list, so a connector with no sections counts as fully
            // captured.
            var sections = measureInfo.Connector.Sections.Select(s => s.CaptureCompleted).ToList();
            if (!sections.All(connectorSection => connectorSection))
            {
                return false;
            }

            PauseVideo = true;
            CapturesCompleted = true;
            CanCancel = true;

            return true;
        }
    }
}
