/*
 * Base for multi-fiber detection: DetectFibers asks the subclass to find the image and fiber
 * positions for each MPO section in the fixed order left, right, middle, and stops at the first
 * status other than Ok. Helpers let subclasses fetch a section image once through the image
 * accessor, push position deltas to the connector after limiting them, and map detected fibers
 * onto numbered positions that honour excluded positions and key orientation.
 */
using Ralsanex.Fip.Api.Fibers;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.SignalProcessing;
using Ralsanex.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal abstract class MfFiberDetectionBase
    {
        protected MfFiberDetectionBase(IMeasureAndImageAccessor measureAndImageAccessor)
        {
            MeasureAndImageAccessor = measureAndImageAccessor;
        }

        public IMeasureAndImageAccessor MeasureAndImageAccessor { get; private set; }

        public bool DetectFibers(CaptureCommandValue commandValue, bool addWatermark,
            out MpoResultCompletionStatus detectionsStatus)
        {
            // Sections are processed as 0, 2, 1, and the connector is signalled after each
            // successful section.
            int[] order = new[] { 0, 2, 1 };
            foreach (var index in order)
            {
                Log.LogDebug(this, "**** FIBERDETECTION section " + index);
                detectionsStatus = GetImageAndFiberPos(commandValue, index, addWatermark);
                if (detectionsStatus != MpoResultCompletionStatus.Ok)
                    return false;
                commandValue.MeasureInfo.Connector.SignalUpdate();
            }
            detectionsStatus = MpoResultCompletionStatus.Ok;
            return true;
        }

        protected ICmaxDrawable GetSectionImage(CaptureCommandValue commandValue, int sectionIndex)
        {
            var section = commandValue.MeasureInfo.Connector.GetSectionByIndex(sectionIndex);
            // The image is fetched only when the section has none, and a heartbeat is sent only
            // after a successful fetch.
            if (section.Image == null)
            {
                section.Image = MeasureAndImageAccessor.GetMpoImage(sectionIndex);
                if (section.Image == null)
                {
                    return null;
                }
                MeasureAndImageAccessor.SendHeartBeat();
            }

            return section.Image;
        }

        protected void UpdateMeasure(CaptureCommandValue commandValue,
            short deltaXLeft, short deltaYLeft, short deltaXRight, short deltaYRight)

        {
            var field = commandValue.MeasureInfo.Connector;
            // Each delta equal to short.MinValue or short.MaxValue is replaced by 0 before the
            // connector update.
            deltaXLeft = ValidateDelta(deltaXLeft);
            deltaYLeft = ValidateDelta(deltaYLeft);
            deltaXRight = ValidateDelta(deltaXRight);
            deltaYRight = ValidateDelta(deltaYRight);

            field.UpdateMeasure(deltaXLeft, deltaYLeft, deltaXRight, deltaYRight, commandValue.HighResolution);
        }

        protected List<MpoFiber> MapFibers(CaptureCommandValue commandValue, List<MpoFiber> mpoFibers)
        {
            // Null passes through without touching the connector.
            if (mpoFibers == null)
                return mpoFibers;
            var config = commandValue.MeasureInfo.Connector.TestConfig;
            // Excluded indexes are 1-based fiber numbers, compared with i + 1 below.
            var indexes = config.FiberArrangement.GetExcludedIndexes();

            var fibers = new List<MpoFiber>();
            foreach (var fiber in mpoFibers)
            {
                fibers.Add(fiber.Copy());
            }

            // One slot per fiber in the arrangement; detected fibers are copied so the input list
            // keeps its objects unchanged, then assigned in order to the slots that are not
            // excluded.
            var result = new MpoFiber[config.FiberArrangement.GetFibersCount()];

            int index = 0;
            int first = 0;
            int addition = 1;
            // Key up fills from the last slot backward. Example with 12 slots and fiber 3
            // excluded, key down: copies 0 and 1 become fibers 1 and 2, slot 2 gets a new fiber 3,
            // and the later copies take 4 to 12; with key up the first copy becomes fiber 12.
            if (config.IsKeyUp)
            {
                first = result.Length - 1;
                addition = -1;
            }

            for (int i = first; i < result.Length && i >= 0; i += addition)
            {
                if (indexes.Contains(i + 1))
                {
                    var fiber = new MpoFiber()
                    {
                        FiberNumber = i + 1
                    };
                    result[i] = fiber;
                }
                else
                {
                    // Requires at least as many detected fibers as slots that are not excluded.
                    fibers[index].FiberNumber = i + 1;
                    fibers[index].InAnalysis = true;
                    result[i] = fibers[index];
                    index++;
                }
            }
            commandValue.MeasureInfo.Connector.UpdateFibers(result.ToList());
            return result.ToList();
        }

        private short ValidateDelta(short delta)
        {
            if (delta == -32768 || delta < -32768 || delta == 32767 || delta > 32767)
                return 0;
            return delta;
        }

        /// <summary>
        /// Called by DetectFibers per section; any status other than Ok stops detection and is
        /// returned to its caller.
        /// </summary>
        protected abstract MpoResultCompletionStatus GetImageAndFiberPos(CaptureCommandValue commandValue, int sectionIndex, bool addWatermark);
    }
}
