/*
 * Locates fibers on a multi-fiber connector by having the probe do the detection over TCP. Each
 * section index sends a fiber-position action, waits for the section image and a fiber status, and
 * then reads the result buffer. Left and right sections apply their positions at once. The middle
 * section goes on to FinishDetectFibers, which requests the final lines, with polarity when
 * analysis is configured, polls again and decodes the registration deltas, fiber count, optional
 * polarity and fiber records. All actions come from the shared ActionFactory.
 */
using Ralsanex.Fip.Api.Fip.WiFi.Probe.Analysis;
using Ralsanex.Fip.Api.Fip.WiFi.Tcp;
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.WiFi;
using Ralsanex.Fip.WiFi.Core;
using Ralsanex.Fip.WiFi.Probe.Analysis;
using Ralsanex.Fip.WiFi.Probe.Mpo;
using Ralsanex.Fip.WiFi.Tcp;
using Ralsanex.Mvvm;
using System.Collections.Generic;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal class MfWiFiFiberDetection : MfFiberDetectionBase
    {
        private readonly ActionFactory _actionFactory;

        public MfWiFiFiberDetection(WiFiMeasureAndImageAccessor measureAndImageAccessor, ActionFactory actionFactory) : base(measureAndImageAccessor)
        {
            _actionFactory = actionFactory;
        }

        protected override MpoResultCompletionStatus GetImageAndFiberPos(CaptureCommandValue commandValue, int sectionIndex, bool addWatermark)
        {
            GetFiberPosAction action;
            var updateFibers = false;

            // Index 0 is left, 1 is middle, and any other index, negatives included, is right.
            switch (sectionIndex)
            {
                case 0:
                    action = _actionFactory.Get<GetLeftFiberPosAction>();
                    break;

                case 1:
                    action = _actionFactory.Get<GetMiddleFiberPosAction>();
                    updateFibers = true;
                    break;

                default:
                    action = _actionFactory.Get<GetRightFiberPosAction>();
                    break;
            }

            var fiberArrangement = commandValue.MeasureInfo.Connector.TestConfig.FiberArrangement;

            action.SetFiber(fiberArrangement.GetLinesCount(), fiberArrangement.GetFibersPerLine());
            action.Process();

            if (!CheckActionAck(action))
                return MpoResultCompletionStatus.CommunicationError;

            // Only a null result matters here, and a missing image counts as a communication
            // error.
            if (GetSectionImage(commandValue, sectionIndex) == null)
                return MpoResultCompletionStatus.CommunicationError;

            if (commandValue.CheckCancelled())
                return MpoResultCompletionStatus.Cancelled;

            if (!WaitFiberStatus<GetFiberStatusAction>(commandValue))
                return MpoResultCompletionStatus.CommunicationError;

            MpoResultCompletionStatus completionStatus;

            // updateFibers is true for every section except the middle, whose positions
            // FinishDetectFibers applies later. On failure, completionStatus carries the reason.
            if (!GetFibersPos(commandValue, addWatermark, !updateFibers, out completionStatus))
                return completionStatus;

            if (commandValue.CheckCancelled())
                return MpoResultCompletionStatus.Cancelled;

            if (!updateFibers)
                return MpoResultCompletionStatus.Success;

            return FinishDetectFibers(commandValue, addWatermark);
        }


        /// <summary>
        /// Requests the final fiber lines, with polarity as well when polarity or continuity
        /// analysis is configured. It then decodes the reply buffer and stores the fibers on the
        /// connector and the registration on the measure.
        /// </summary>
        private MpoResultCompletionStatus FinishDetectFibers(CaptureCommandValue commandValue, bool addWatermark)
        {
            var connector = commandValue.MeasureInfo.Connector;
            var testConfig = connector.TestConfig;

            var polarityAndContinuityAnalysis = testConfig.HavePolarityOrContinuityAnalysis();

            TcpActionAck action;

            if (polarityAndContinuityAnalysis)
                action = _actionFactory.Get<GetFiberLinesAndPolarity>();
            else
                action = _actionFactory.Get<GetFinalFiberLines>();

            action.Reset();
            action.Process();

            if (!CheckActionAck(action))
                return MpoResultCompletionStatus.CommunicationError;

            TaskRunner.Current.Sleep(300);
            // In case of not registered measurement the registration is not completed so the mapping 
            // need to wait, otherwise we map the wrong size.
            if (!WaitFiberStatus<GetFiberStatusAction>(commandValue))
                return MpoResultCompletionStatus.CommunicationError;

            int nbBytes;
            byte[] buff = MeasureAndImageAccessor.GetCurrentBuffer(commandValue, out nbBytes);

            // Reply layout: byte 0 is the ack status, bytes 1-8 hold four big-endian 16-bit
            // deltas, and bytes 9-10 hold the fiber count. Byte 11 is the polarity, present only
            // in the polarity variant, and the fiber records follow.
            int headerLength = polarityAndContinuityAnalysis ? 12 : 11;

            if (buff == null || buff.Length < headerLength)
                return MpoResultCompletionStatus.CommunicationError;

            byte ackStatus = buff[0];

            if (ackStatus != 0)
            {
                return MpoResultCompletionStatus.AnalysisFailed;
            }

            // Each delta is the high byte shifted by 8 plus the low byte, read as signed. Bytes
            // 0x01,0x02 give 258, and 0xFF,0xFE give -256 + 254 = -2.
            short deltaLM_X = (short)(buff[1] << 8);
            deltaLM_X += buff[2];
            short deltaLM_Y = (short)(buff[3] << 8);
            deltaLM_Y += buff[4];
            short deltaMR_X = (short)(buff[5] << 8);
            deltaMR_X += buff[6];
            short deltaMR_Y = (short)(buff[7] << 8);
            deltaMR_Y += buff[8];
            ushort nbFibers = (ushort)(buff[9] << 8);
            nbFibers += buff[10];

            // A count below the number of active fibers fails, while a larger count is accepted.
            if (nbFibers < testConfig.FiberArrangement.GetActiveFibers().Length)
                return MpoResultCompletionStatus.AnalysisFailed;

            int indexShift = 11;
            Polarity? detectedPolarity = null;

            if (polarityAndContinuityAnalysis)
            {
                detectedPolarity = (Polarity)buff[11];
                indexShift = 12;

                // Polarity is read whenever the polarity variant was requested, but applied only
                // when polarity analysis itself is enabled.
                if (testConfig.PolarityAnalysis)
                    connector.UpdatePolarity(detectedPolarity.Value, testConfig.PolarityExpected, switchIfKeyUp: true);
            }

            var fibers = connector.Fibers;
            // When the reported count differs from the arrangement's total, for example 8 reported
            // for 12 positions, extraction is told so and the result passes through MapFibers.
            bool needToMapFiber = nbFibers != testConfig.FiberArrangement.GetFibersCount();

            List<MpoFiber> updatedFibers = fibers.ExtractFiberFromBuffer(buff, indexShift, nbFibers, polarityAndContinuityAnalysis, testConfig.ContinuityAnalysis, needToMapFiber);

            if (needToMapFiber)
                updatedFibers = MapFibers(commandValue, updatedFibers);

            if (!connector.UpdateFibers(updatedFibers, (fiber, img) => DrawingServiceBase.Current.ExtractFiberImage(fiber, img, addWatermark)))
                return MpoResultCompletionStatus.AnalysisFailed;

            UpdateMeasure(commandValue, deltaLM_X, deltaLM_Y, deltaMR_X, deltaMR_Y);

            return MpoResultCompletionStatus.Success;
        }

        /// <summary>
        /// Reads the current buffer for one section. A null buffer is a communication error, and
        /// when updateFibers is false that is the only check made. Otherwise the first two bytes
        /// are a big-endian fiber count, for example 0x00,0x0C for 12, with records from offset 2.
        /// A null extraction is an analysis failure.
        /// </summary>
        private bool GetFibersPos(CaptureCommandValue commandValue, bool addWatermark, bool updateFibers, out MpoResultCompletionStatus completionStatus)
        {
            completionStatus = MpoResultCompletionStatus.Success;

            int nbBytes;
            byte[] buff = MeasureAndImageAccessor.GetCurrentBuffer(commandValue, out nbBytes);

            if (buff == null)
            {
                completionStatus = MpoResultCompletionStatus.CommunicationError;
                return false;
            }

            if (!updateFibers)
                return true;

            if (buff.Length < 2)
            {
                completionStatus = MpoResultCompletionStatus.CommunicationError;
                return false;
            }

            ushort nbFibers = (ushort)((buff[0] << 8) + buff[1]);

            List<MpoFiber> updatedFibers = commandValue.MeasureInfo.Connector.Fibers.ExtractFiberFromBuffer(buff, 2, nbFibers, false, false, false);

            if (updatedFibers == null)
            {
                completionStatus = MpoResultCompletionStatus.AnalysisFailed;
                return false;
            }

            return commandValue.MeasureInfo.Connector.UpdateFibers(updatedFibers, (fiber, img) => DrawingServiceBase.Current.ExtractFiberImage(fiber, img, addWatermark));
        }
        /// <summary>
        /// An action succeeds only when it is acknowledged and not in error.
        /// </summary>
        private bool CheckActionAck(TcpActionAck action)
        {
            if (!action.IsAck || action.InError)
                return false;

            return true;
        }

        /// <summary>
        /// Resets the status action and polls it every 500 ms, with one Process call per pass,
        /// until it reports Completed or InError. If it ends in progress or in error, a
        /// communication error is flagged on the command value.
        /// </summary>
        private bool WaitFiberStatus<TStatusAction>(CaptureCommandValue commandValue) where TStatusAction : GetImageStatusActionBase
        {
            TStatusAction action = _actionFactory.Get<TStatusAction>();
            ((ActionBase)action).Reset();

            do
            {
                Fip.WiFi.Tcp.SocketProviderBase.Current.Sleep(500);
                action.Process();
            } while (!action.Completed && !action.InError);

            if (action.InProgress || action.InError)
            {
                commandValue.SetCommunicationError();
                return false;
            }

            return true;
        }
    }
}
