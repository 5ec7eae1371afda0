/*
 * Internal accessor that gets analyzed measures, capture images and raw buffers for a capture
 * command, reads a measure back from a buffer, and exposes polling and heartbeat calls.
 */
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.WiFi;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal interface IMeasureAndImageAccessor
    {
        CmaxV2Measure GetAnalyzedMeasure(CaptureCommandValue commandValue);
        DrawingImage GetCaptureImage(CaptureCommandValue commandValue);
        /// <summary>
        /// Also returns a size through the out parameter alongside the array.
        /// </summary>
        byte[] GetCurrentBuffer(CaptureCommandValue commandValue, out int size);
        ICmaxDrawable GetMpoImage(int sectionIndex);
        CmaxV2Measure ReadMeasureFromBuffer(byte[] buffer, int bufferSize);
        void SendHeartBeat();
        bool WaitFiberStatus(int waitBeforePolling, int waitInPolling);
        ICmaxDrawable GetSourceImage();
    }
}
