using Newtonsoft.Json;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.TestConfiguration;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// One fiber of a multi-fiber (three images) measure: its images, position and results.
    /// </summary>
    public class FiberResult
    {
        public int Index { get; set; }

        public int FiberLine { get; set; }

        public int PositionX { get; set; }

        public int PositionY { get; set; }

        public ImagePosition ImgPosition { get; set; }

        public string Comment { get; set; }

        public Continuity Continuity { get; set; }

        /// <summary>
        /// Not serialized as an image; the bytes travel through CapturedImageBytes below.
        /// </summary>
        [JsonIgnore]
        public DrawingImage CapturedImage { get => _capturedImage.Image; set => _capturedImage.Image = value; }

        /// <summary>
        /// Likewise serialized through ResultImageBytes.
        /// </summary>
        [JsonIgnore]
        public DrawingImage ResultImage { get => _resultImage.Image; set => _resultImage.Image = value; }

        /// <summary>
        /// Private but marked JsonProperty, so Json.NET still reads and writes it; this is how the
        /// image is kept in the measure JSON.
        /// </summary>
        [JsonProperty]
        private byte[] CapturedImageBytes { get => _capturedImage.Bytes; set => _capturedImage.Bytes = value; }

        [JsonProperty]
        private byte[] ResultImageBytes { get => _resultImage.Bytes; set => _resultImage.Bytes = value; }

        public FiberAnalysisResult MFAnalysisResults { get; set; }

        /// <summary>
        /// Readonly, so Dispose always reaches the same slots the properties read and write.
        /// </summary>
        private readonly ImageSlot _capturedImage = new ImageSlot();
        private readonly ImageSlot _resultImage = new ImageSlot();

        public void Dispose()
        {
            _capturedImage.Dispose();
            _resultImage.Dispose();
        }
    }

    /// <summary>
    /// One image of a multi-fiber measure (a sensor section or the whole connector).
    /// </summary>
    public class MFImage
    {
        public ImagePosition ImgPosition { get; set; }

        /// <summary>
        /// The encoded image (PNG), null when the measure was saved without it.
        /// </summary>
        public byte[] Img { get; set; }

        public int DeltaX { get; set; }

        public int DeltaY { get; set; }

        public int FocusLevel { get; set; }

        public FocusLikeliness FocusLikeliness { get; set; }
    }

    /// <summary>
    /// The multi-fiber connector of a measure: arrangement, key, polarity and the analyses asked.
    /// </summary>
    public class MFConnectorInfo
    {
        public int Type { get; set; }

        public string ArrangementFormula { get; set; }

        public uint NbFibersPerLine { get; set; }

        public uint NbLines { get; set; }

        /// <summary>
        /// Starts empty, not null, so it can be enumerated on a newly built connector.
        /// </summary>
        public System.Collections.Generic.List<uint> ExcludedIndexes { get; set; } = new System.Collections.Generic.List<uint>();

        public bool IsUp { get; set; }

        public Polarity Polarity { get; set; }

        public Polarity PolarityExpected { get; set; }

        public AnalysisConfiguration AnalysisConfiguration { get; set; }
    }
}
