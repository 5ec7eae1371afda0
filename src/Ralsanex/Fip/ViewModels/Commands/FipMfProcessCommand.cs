/*
 * Finishes an MF measure. It derives one Pass, Warning or Fail status from the completed fibers.
 * In-progress fibers with no image are reset to idle, the first fiber that is not idle is
 * selected, and each fiber derives its own completion status. For a final status, capture and
 * measure are marked complete, the connector is updated, a new measure is stored with the current
 * UTC time, and the probe controller is notified when a parameter is given. Enabled follows
 * whether the measure info has a measure to process.
 */
using System;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.ViewModels.Controllers;
using Ralsanex.Fip.ViewModels.Models;
using System.Linq;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class FipMfProcessCommand: ValidStateCommand
    {
        private readonly TestsSubject _testsSubject;
        private readonly IMeasureInfo _measureInfo;
        private readonly IProbeController _captureObserver;

        public FipMfProcessCommand(TestsSubject testsSubject, IMeasureInfo measureInfo, IProbeController captureObserver)
        {
            _testsSubject = testsSubject;
            _measureInfo = measureInfo;
            _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
            _captureObserver = captureObserver;
        }

        private void MeasureInfoOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RefreshState();
        }

        protected override void EnableState()
        {
            Enabled = _measureInfo.HasMeasureToProcess();
        }

        public override void Execute(object parameter)
        {
            var measureCompletionStatus = ComputeGlobalPassFail(_measureInfo.Connector.Fibers);
            // Stays -1 when every fiber is idle, and that value is then written as the selected
            // index.
            var firstDefectfulFiber = -1;

            var fibersCount = _measureInfo.Connector.Fibers.Count();
            for (var i = 0; i < fibersCount; i++)
            {
                var fiber = _measureInfo.Connector.Fibers.GetFiber(i);
                // Reset before the idle check, so a fiber that never got an image is not picked as
                // the first selected.
                if (fiber.State == FiberState.InProgress && fiber.ImageCapture == null)
                    fiber.State = FiberState.Idle;
                if(firstDefectfulFiber == -1 && fiber.State != FiberState.Idle)
                    firstDefectfulFiber = i;
                // Each fiber receives the global status, the connector's test config and the
                // stop-on-first-fail setting.
                fiber.GetCompletionStatusFromFiberResult(measureCompletionStatus, _measureInfo.Connector.TestConfig, _measureInfo.CaptureParameters.StopOnFirstFail);
            }
            _measureInfo.Connector.SelectedFiberIndex = firstDefectfulFiber;

            // Abort and Cancel leave without updating the connector or storing a measure.
            switch (measureCompletionStatus)
            {
                case MpoResultCompletionStatus.Pass:
                case MpoResultCompletionStatus.Warning:
                case MpoResultCompletionStatus.Fail:
                case MpoResultCompletionStatus.Warning_Pass:
                    _measureInfo.CaptureState = CaptureState.Complete;
                    _measureInfo.MeasureState = FipMeasureState.Complete;
                    break;
                case MpoResultCompletionStatus.Abort:
                case MpoResultCompletionStatus.Cancel:
                    return;
            }

            _measureInfo.Connector.UpdateStatus(measureCompletionStatus);
            // Inspection and analysis dates both take the current UTC time.
            _measureInfo.CaptureParameters.Measure = _measureInfo.ToMeasure(new CompletionParameters { CompleteState = CaptureState.Complete, CompletionStatus = measureCompletionStatus, InspectionDate = DateTime.UtcNow, AnalysisDate = DateTime.UtcNow });

            // The parameter is cast to CaptureCompletionFlags, so a non-null value must be of that
            // type.
            if (parameter != null)
                _captureObserver.CaptureComplete((CaptureCompletionFlags)parameter);
        }

        /// <summary>
        /// Only complete fibers count. The first Fail returns Fail at once. A Warning gives Warning
        /// only if no complete fiber is Unknown or a Pass still in analysis; otherwise the result
        /// is Pass. Example: Pass, Warning, Unknown gives Pass; Pass, Warning gives Warning;
        /// Warning then Fail gives Fail.
        /// </summary>
        private MpoResultCompletionStatus ComputeGlobalPassFail(Fibers fibers)
        {
            var mpoResultCompletionStatus = MpoResultCompletionStatus.Pass;
            var hasAnalysisInProgress = false;
            foreach (var fiber in fibers)
            {
                if(fiber.State == FiberState.Complete)
                { 
                    if(fiber.InspectionResult == InspectionResult.Fail)
                    {
                        return MpoResultCompletionStatus.Fail;
                    }
                    if (fiber.InspectionResult == InspectionResult.Unknown)
                    {
                        hasAnalysisInProgress = true;
                    }
                    if (fiber.InspectionResult == InspectionResult.Pass && fiber.InAnalysis)
                    {
                        hasAnalysisInProgress = true;  
                    }
                    else if (fiber.InspectionResult == InspectionResult.Warning)
                    {
                        mpoResultCompletionStatus = MpoResultCompletionStatus.Warning;
                    }
                    
                }
            }
            if(mpoResultCompletionStatus == MpoResultCompletionStatus.Warning && !hasAnalysisInProgress)
            {
                return MpoResultCompletionStatus.Warning;
            }
            return MpoResultCompletionStatus.Pass;
        }
    }
}
