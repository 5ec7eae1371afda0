/*
 * Gets images and measures from the probe through TCP actions from the action factory. Capture and
 * analysis each start an action, poll the image status until it completes or errors, then read the
 * buffer size and the buffer. Measures are parsed from that buffer as DPM data, and the first
 * CmaxV2 measure is returned. Heartbeats are rate-limited through a stored timestamp, and MPO
 * section images come from per-section actions.
 */
using System;
using System.Drawing;
using Ralsanex.Fip.Api.Fip.WiFi.Tcp;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.Serialization;
using Ralsanex.Fip.WiFi;
using Ralsanex.Fip.WiFi.Probe.Analysis;
using Ralsanex.Fip.WiFi.Probe.Buffer;
using Ralsanex.Fip.WiFi.Probe.Connect;
using Ralsanex.Fip.WiFi.Probe.Mpo;
using Ralsanex.Fip.WiFi.Tcp;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal class WiFiMeasureAndImageAccessor : IMeasureAndImageAccessor
    {
        private readonly ActionFactory _actionFactory;
        private readonly DrawingContextBase _drawingContext;

        /// <summary>
        /// MinValue makes the first SendHeartBeat always send.
        /// </summary>
        private DateTime _heartBeatTimeStamp = DateTime.MinValue;
        
        public WiFiMeasureAndImageAccessor(ActionFactory actionFactory)
        {
            _actionFactory = actionFactory;
            _drawingContext = DrawingContextBase.Create(new Size(568, 568), true);
        }

        public void SendHeartBeat()
        {
            // At most one heartbeat per 10 seconds; calls within that window do nothing.
            if ((DateTime.Now - _heartBeatTimeStamp).TotalSeconds < 10.0)
                return;
            _heartBeatTimeStamp = DateTime.Now;
            _actionFactory.Get<HeartbeatAction>().Process();
        }

        public ICmaxDrawable GetMpoImage(int sectionIndex)
        {
            GetMpoImageAction action;
            // 0 selects left, 1 middle, and any other index right.
            switch (sectionIndex)
            {
                case 0:
                    action = _actionFactory.Get<GetLeftMpoImageAction>();
                    break;
                case 1:
                    action = _actionFactory.Get<GetMiddleMpoImageAction>();
                    break;
                default:
                    action = _actionFactory.Get<GetRightMpoImageAction>();
                    break;
            }
            return action.GetMpoImage();
        }

        public DrawingImage GetCaptureImage(CaptureCommandValue commandValue)
        {
            var startAction = _actionFactory.Get<StartImageAction>();
            byte[] buffer;
            int bufferSize;
            // 1000 ms before the first status poll and 200 ms between polls; null on failure or
            // cancellation.
            if (!ProcessAction(commandValue, startAction, 1000, 200, 
                out buffer, out bufferSize))
            {
                return null;
            }
            if (commandValue.CheckCancelled())
            {
                return null;
            }

            // The whole received buffer is read as a grayscale image.
            return DrawingImage.CreateWithGrayScale(buffer,
                0, bufferSize);
        }

        public virtual CmaxV2Measure GetAnalyzedMeasure(CaptureCommandValue commandValue)
        {
            var startAction = _actionFactory.Get<StartAnalysisAction>();
            byte[] buffer;
            int bufferSize;
            // Analysis waits longer: 3000 ms before the first poll and 500 ms between polls.
            if (!ProcessAction(commandValue, startAction, 3000, 500, 
                out buffer, out bufferSize))
            {
                return null;
            }
            if (commandValue.CheckCancelled())
            {
                return null;
            }

            return ReadMeasureFromBuffer(buffer, bufferSize);
        }

        public CmaxV2Measure ReadMeasureFromBuffer(byte[] buffer, int bufferSize)
        {
            // Null when no reader exists for the stream or reading throws.
            var data = this.GetData(buffer, bufferSize);
            if (data == null)
            {
                return null;
            }
            var result = GetMeasure(data);
            
            return result;
        }

        private CmaxV2Measure GetMeasure(Kernos.Optical.OpticalData data)
        {
            var measures = data.GetAllCmaxV2();
            // Only the first CmaxV2 measure is returned.
            return measures[0];
        }

        private Kernos.Optical.OpticalData GetData(byte[] buffer, int bufferSize)
        {
            // The stream covers only the first bufferSize bytes of the buffer.
            using (var stream = new System.IO.MemoryStream(buffer, 0, bufferSize))
            {
                var fileReader = FileFactory.CreateReader(stream, FileReadType.DPM);
                if (fileReader == null)
                    return null;

                try
                {
                    return fileReader.Read();
                }
                catch (Exception ex)
                {
                    Log.LogException(this, ex);
                    return null;
                }
            }
        }

        private bool ProcessAction(CaptureCommandValue commandValue, TcpActionAck startAction,
            int waitBeforePolling, int waitInPolling, out byte[] buffer, out int bufferSize)
        {
            // Null and -1 are set first so that every failure path leaves them that way.
            buffer = null;
            bufferSize = -1;

            startAction.Reset();
            startAction.Process();

            // A missing ACK or an error fails before any polling.
            if (!startAction.IsAck ||
                startAction.InError)
            {
                return false;
            }

            if (!WaitFiberStatus(waitBeforePolling, waitInPolling))
            {
                return false;
            }

            // After cancellation it returns true with a null buffer; both callers check
            // cancellation again before using the buffer.
            if (commandValue.CheckCancelled())
            {
                return true;
            }

            buffer = GetCurrentBuffer(commandValue, out bufferSize);
            return buffer != null;
        }

        public bool WaitFiberStatus(int waitBeforePolling, int waitInPolling)
        {
            // The first sleep uses waitBeforePolling and later ones waitInPolling; the loop ends
            // on Completed or InError, and the result is false if the status is still in progress
            // or errored.
            int waiting = waitBeforePolling;
            var action = _actionFactory.Get<GetImageStatusAction>();
            action.Reset();
            do
            {
                SocketProviderBase.Current.Sleep(waiting);
                waiting = waitInPolling;
                action.Process();
            } while (!action.Completed &&
                     !action.InError);

            if (action.InProgress ||
                action.InError)
            {
                return false;
            }
            return true;
        }

        public byte[] GetCurrentBuffer(CaptureCommandValue commandValue, out int size)
        {
            size = -1;
            var action = _actionFactory.Get<GetBufferSizeAction>();
            action.Reset();
            action.Process();

            // The size is queried first; a size of zero or less, or an error, returns null,
            // otherwise a buffer of that size is fetched.
            if (action.BufferSize <= 0 ||
                action.InError)
            {
                return null;
            }

            size = action.BufferSize;
            var getBufferAction = _actionFactory.Get<GetBufferAction>();
            getBufferAction.Reset(size);
            getBufferAction.Process();
            if (getBufferAction.InError)
            {
                return null;
            }
            return getBufferAction.Buffer;
        }

        public ICmaxDrawable GetSourceImage()
        {
            var action = _actionFactory.Get<GetSourceImageAction>();
            return action.GetMpoImage();
        }
    }
}
