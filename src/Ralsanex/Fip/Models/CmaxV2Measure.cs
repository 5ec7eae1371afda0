// Stand-in for the maker's Kernos measure file model (its FIP measures), written from the program's callers.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.TestConfiguration;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Kernos.Optical;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// A single-fiber end-face measure: the captured image, the test configuration with its analysis result,
    /// the result and watermark images and the identification.
    /// </summary>
    public class CmaxV2Measure : Measure, ICmaxMeasureInformation, IDisposable
    {
        private ImageSlot _capturedImage = new ImageSlot();
        private ImageSlot _resultImage = new ImageSlot();
        private ImageSlot _watermarkImage = new ImageSlot();
        private AnalysisSetupBase _analysisSetupBase;

        public CmaxV2Measure()
        {
        }

        /// <param name="capturedImage">The captured image.</param>
        /// <param name="hasResult">True when the image is already an analysis result image.</param>
        public CmaxV2Measure(DrawingImage capturedImage, bool hasResult)
        {
            // With hasResult, both slots hold the same image object.
            CapturedDrawingImage = capturedImage;
            if (hasResult)
            {
                ResultDrawingImage = capturedImage;
            }
        }

        /// <summary>
        /// The test configuration, with the analysis result once analysed.
        /// </summary>
        [JsonIgnore]
        public AnalysisSetup AnalysisSetup
        {
            // Null when the setup is only an AnalysisSetupBase. Both properties share one field,
            // and this one is not serialized, so the setup is written once.
            get => _analysisSetupBase as AnalysisSetup;
            set => _analysisSetupBase = value;
        }

        /// <summary>
        /// The test configuration (what was inspected), also when it holds no zones.
        /// </summary>
        public AnalysisSetupBase AnalysisSetupBase
        {
            get => _analysisSetupBase;
            set => _analysisSetupBase = value;
        }

        public int FocusLevel { get; set; }

        public FocusLikeliness FocusLikeliness { get; set; }

        public List<FipCustomIDConfiguration> FipCustomIDConfigurationList { get; set; } = new List<FipCustomIDConfiguration>();

        [JsonIgnore]
        public DrawingImage CapturedDrawingImage { get => _capturedImage.Image; set => _capturedImage.Image = value; }

        [JsonIgnore]
        public DrawingImage ResultDrawingImage { get => _resultImage.Image; set => _resultImage.Image = value; }

        /// <summary>
        /// The pixels of the capture image that the watermark covers.
        /// </summary>
        [JsonIgnore]
        public DrawingImage WatermarkDrawingImage { get => _watermarkImage.Image; set => _watermarkImage.Image = value; }

        /// <summary>
        /// Only the image bytes are serialized; the image properties are ignored by JSON.
        /// </summary>
        [JsonProperty]
        private byte[] CapturedImageBytes { get => _capturedImage.Bytes; set => _capturedImage.Bytes = value; }

        [JsonProperty]
        private byte[] ResultImageBytes { get => _resultImage.Bytes; set => _resultImage.Bytes = value; }

        [JsonProperty]
        private byte[] WatermarkImageBytes { get => _watermarkImage.Bytes; set => _watermarkImage.Bytes = value; }

        /// <summary>
        /// Disposes the images decoded from read measure files (they are decoded again when needed).
        /// </summary>
        public static void DisposeImages() => ImageSlot.DisposeDecodedImages();

        /// <summary>
        /// Forgets the images decoded from read measure files.
        /// </summary>
        public static void ResetImages() => ImageSlot.ResetDecodedImages();

        /// <summary>
        /// True when the measure was analysed without error and has its verdict.
        /// </summary>
        public bool HasValidResult()
        {
            var result = AnalysisSetup?.Result;
            // Either this or HasAnalysisError is true once a result exists; with no setup or no
            // result both are false.
            return result != null && result.AnalysisError == default(AnalysisError);
        }

        public bool HasAnalysisError()
        {
            var result = AnalysisSetup?.Result;
            return result != null && result.AnalysisError != default(AnalysisError);
        }

        /// <summary>
        /// True when the inspection could not give the verdict asked: an analysis error, or an analysis asked
        /// and no result.
        /// </summary>
        public bool HasInspectionError(bool analysisRequested)
        {
            return HasAnalysisError() || (analysisRequested && !HasValidResult());
        }

        /// <summary>
        /// The verdict: null when not analysed.
        /// </summary>
        public bool? GetFipResult()
        {
            // An error gives false, not null, so it counts as a failure.
            if (HasAnalysisError())
            {
                return false;
            }

            return HasValidResult() ? AnalysisSetup.Result.Pass : (bool?)null;
        }

        /// <summary>
        /// The measure as the content of a measure file.
        /// </summary>
        public OpticalData AsOpticalData()
        {
            var data = new OpticalData();
            data.Measures.Add(this);
            return data;
        }

        public object Clone()
        {
            // The member-wise copy shares every reference; the setup, the list and the image slots
            // are replaced below.
            var clone = (CmaxV2Measure)MemberwiseClone();
            CopyIdentificationTo(clone);
            clone._analysisSetupBase = (AnalysisSetupBase)_analysisSetupBase?.Clone();
            // A new list, so adding to one measure's list leaves the other's unchanged.
            clone.FipCustomIDConfigurationList = new List<FipCustomIDConfiguration>(FipCustomIDConfigurationList);
            clone._capturedImage = Copy(_capturedImage);
            clone._resultImage = Copy(_resultImage);
            clone._watermarkImage = Copy(_watermarkImage);
            return clone;
        }

        public void Dispose()
        {
            _capturedImage.Dispose();
            _resultImage.Dispose();
            _watermarkImage.Dispose();
        }

        private static ImageSlot Copy(ImageSlot slot)
        {
            // Only the bytes go to the new slot, not the source slot's image.
            return new ImageSlot { Bytes = slot.Bytes };
        }
    }
}
