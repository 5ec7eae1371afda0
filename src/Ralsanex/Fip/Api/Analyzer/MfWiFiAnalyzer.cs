/*
 * Analyzes MPO fibers through probe actions and overlaps the work. For each fiber it starts
 * analysis on the probe, finishes the previous fiber's result while the probe works, then waits
 * for the probe and reads the new measure. The pending finish is held in _completePreviousFiber
 * and is run by the next PerformAnalysis or by WaitLastFiberAnalysis after the loop. The software
 * version of the last measure read is reported as the analysis version.
 */
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.WiFi;
using Ralsanex.Fip.WiFi.Probe.Mpo;
using Ralsanex.Kernos.Optical;
using Ralsanex.Mvvm;
using System;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal class MfWiFiAnalyzer : MfAnalyzerBase
    {
        private readonly ActionFactory _actionFactory;
        /// <summary>
        /// Closure over the last fiber whose measure has been read but whose result is not yet
        /// completed; null when none is pending.
        /// </summary>
        private Func<MpoResultCompletionStatus, MpoResultCompletionStatus> _completePreviousFiber;
        private string _analysisSoftwareVersion;
        
        public MfWiFiAnalyzer(MfWiFiFiberDetection fiberDetection, 
            ActionFactory actionFactory) : base(fiberDetection)
        {
            _actionFactory = actionFactory;
        }

        protected override MpoResultCompletionStatus AnalyzeAllFibers(CaptureCommandValue commandValue,
            CompletionParameters completionParameters)
        {
            // Clears any pending fiber left from an earlier run.
            _completePreviousFiber = null;
            return base.AnalyzeAllFibers(commandValue, completionParameters);
        }

        protected override MpoResultCompletionStatus WaitLastFiberAnalysis(
            CaptureCommandValue commandValue, MpoResultCompletionStatus globalStatus)
        {
            // Under SoftwareCompleted the pending fiber is not completed and the base wait runs
            // instead.
            if (_completePreviousFiber != null && globalStatus != MpoResultCompletionStatus.SoftwareCompleted)
            {
                return _completePreviousFiber(globalStatus);
            }
            return base.WaitLastFiberAnalysis(commandValue, globalStatus);
        }

        protected override MpoResultCompletionStatus PerformAnalysis(CaptureCommandValue commandValue, MpoFiber fiber,
            ITestConfig testConfig, MpoResultCompletionStatus globalStatus)
        {
            var action = _actionFactory.Get<StartMpoAnalysisAction>();
            action.Reset();
            action.SetFiber(fiber.PositionX, fiber.PositionY, fiber.FullSensorImageIndex);
            action.Process();
            
            // An error or a missing acknowledgement both report Timeout; a NAK marks only this
            // fiber as an error and lets the loop go on with Completed.
            if (action.InError)
            {
                return MpoResultCompletionStatus.Timeout;
            }

            if (action.IsNak)
            {
                fiber.State = FiberState.StopAfterInspection;
                fiber.InspectionResult = InspectionResult.Error;
                return MpoResultCompletionStatus.Completed;
            }

            if (!action.IsAck)
            {
                return MpoResultCompletionStatus.Timeout;
            }
            // The previous fiber is completed inside the 2000 ms initial wait, and its time is
            // subtracted: if completion takes 1500 ms, polling starts after 500 ms; if it takes
            // 2500 ms, polling starts at once.
            var sleep = 2000;
            if (_completePreviousFiber != null)
            {
                var start = Environment.TickCount;
                globalStatus = _completePreviousFiber(globalStatus);
                _completePreviousFiber = null;
                var sub = Environment.TickCount - start;
                sleep -= sub;
                if (sleep < 0)
                    sleep = 0;
            }
            if (!FiberDetection.MeasureAndImageAccessor.WaitFiberStatus(sleep, 500))
            {
                return MpoResultCompletionStatus.Timeout;
            }
            // SoftwareCompleted from the previous fiber stops this one without reading its
            // measure.
            if (globalStatus == MpoResultCompletionStatus.SoftwareCompleted)
            {
                fiber.State = FiberState.StopAfterInspection;
                return globalStatus;
            }

            byte[] buffer;
            int bufferSize;
            buffer = FiberDetection.MeasureAndImageAccessor.GetCurrentBuffer(commandValue, out bufferSize);
            if (buffer == null)
            {
                return MpoResultCompletionStatus.Timeout;
            }

            var package = FiberDetection.MeasureAndImageAccessor.ReadMeasureFromBuffer(buffer, bufferSize);
            if (package == null)
            {
                return MpoResultCompletionStatus.Timeout;
            }

            // The version of the most recent measure is what AnalysisSoftwareversion returns.
            _analysisSoftwareVersion = package.AnalysisSoftwareVersion;
            package.CapturedDrawingImage = fiber.ImageCapture.ToDrawingImage();
            fiber.CmaxV2Measure = package;
            // This fiber's completion is deferred until the next fiber has been started or the
            // loop ends.
            _completePreviousFiber = (g) => CompleteAnalysis(commandValue,
                fiber, g);
            return globalStatus;
        }

        protected override string AnalysisSoftwareversion
        {
            get { return _analysisSoftwareVersion;}
        }
    }
}
