using System;
using System.IO;

using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Serialization;
using Ralsanex.Kernos.Optical;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Measures
{
    /// <summary>
    /// Tools to contruct CmaxV2 measure.
    /// </summary>
    internal class MeasureConstructor : IMeasureContructor
    {
        /// <summary>
        /// Read CmaxV2 measure.
        /// </summary>
        /// <param name="data">OpticalData.</param>
        /// <returns>CmaxV2.</returns>
        private CmaxV2Measure GetMeasure(OpticalData data)
        {
            // Only the first CmaxV2 measure in the data is used.
            var measure = data.GetAllCmaxV2()[0];
            return measure;
        }

        /// <summary>
        /// OpticalData est le résultat d'un mesurage, lu depuis un flus d'entrée.
        /// </summary>
        /// <param name="buffer">buffer.</param>
        /// <param name="bufferSize">size of buffer.</param>
        /// <returns>OpticalData.</returns>
        private OpticalData GetData(byte[] buffer, int bufferSize)
        {
            // Only the first bufferSize bytes are read; bufferSize larger than the buffer makes
            // the MemoryStream constructor throw.
            using (var stream = new MemoryStream(buffer, 0, bufferSize))
            {
                var reader = FileFactory.CreateReader(stream);
                // No reader exists for this content, so null is returned instead of throwing.
                if (reader == null)
                {
                    return null;
                }

                // Read failures are logged and reported as null, so callers must check the result
                // for null.
                try
                {
                    return reader.Read();
                }
                catch (Exception never)
                {
                    Log.LogException(this, never);
                    return null;
                }
            }
        }

        /// <summary>
        /// Create the overlay result image.
        /// </summary>
        /// <param name="measure">CmaxV2Measure to create the overlay result from.</param>
        /// <remarks>The image capture attached to the CmaxV2Measure is required.</remarks>
        public static void CreateResultImage(CmaxV2Measure measure)
        {
            measure.ResultDrawingImage = CreateOverlay(measure);
        }

        /// <summary>
        /// Create the overlay result image.
        /// </summary>
        /// <param name="measure">CmaxV2Measure to create the overlay result from.</param>
        /// <returns>Overlay result image. Returns null if the measure has no result.</returns>
        /// <remarks>The image capture attached to the CmaxV2Measure is required.</remarks>
        private static DrawingImage CreateOverlay(CmaxV2Measure measure)
        {
            // Checked before the captured image is touched, so a measure with no valid result
            // needs no capture.
            if (!measure.HasValidResult())
            {
                return null;
            }

            var image = measure.CapturedDrawingImage;

            // The watermark is removed first so the overlay is drawn on the restored capture.
            if (measure.WatermarkDrawingImage != null)
            {
                image = image.RestoreWatermarkedImage(measure.WatermarkDrawingImage);
            }

            return CreateOverlay(measure, image);
        }

        /// <summary>
        /// Create the overlay result image.
        /// </summary>
        /// <param name="measure">CmaxV2Measure to create the overlay result from.</param>
        /// <param name="captureImage">Capture image.</param>
        /// <returns>Overlay result image. Returns null if the measure has no result.</returns>
        /// <remarks>the captureImage parameter is provided for performance reasons.</remarks>
        private static DrawingImage CreateOverlay(CmaxV2Measure measure, DrawingImage captureImage)
        {
            // Repeated here because the lambda in CreateVirtualResultImage calls this overload
            // directly.
            if (!measure.HasValidResult())
            {
                return null;
            }

            // The overlay is sized to the capture so it lines up with it.
            return measure.AnalysisSetup.CreateOverlay(captureImage.Size)
                .CreateResultImage(captureImage, measure.AnalysisSetup.CreateOverlayOptions());
        }

        /// <summary>
        /// Create virtual result image
        /// </summary>
        /// <param name="fiber">MpoFiber.</param>
        /// <returns>Virtual result, or null on error.</returns>
        public ICmaxDrawable CreateVirtualResultImage(MpoFiber fiber)
        {
            // A fiber whose measure is not a CmaxV2Measure gives null rather than an exception.
            var cmaxMeasure = fiber.CmaxV2Measure as CmaxV2Measure;
            if (cmaxMeasure == null)
            {
                return null;
            }

            if (!cmaxMeasure.HasValidResult())
            {
                return null;
            }

            // The capture is converted only when the drawable is evaluated, so it reflects the
            // fiber's image at that time. No watermark restoration happens on this path.
            return new CmaxDrawableLambda(
                () => CreateOverlay(cmaxMeasure, fiber.ImageCapture.ToDrawingImage()));
        }

        /// <summary>
        /// Create virtual result image
        /// </summary>
        /// <param name="fiber">MpoFiber.</param>
        /// <returns>result image, or null on error.</returns>
        public ICmaxDrawable CreateResultImage(MpoFiber fiber)
        {
            return CreateVirtualResultImage(fiber);
        }
    }
}
