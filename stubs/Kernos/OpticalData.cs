// Stand-in for the maker's Kernos measure file model (Ralsanex.Kernos), written from the program's callers.
using System.Collections.Generic;

namespace Ralsanex.Kernos.Optical
{
    /// <summary>
    /// The content of a measure file: its measures and power meter measures.
    /// </summary>
    public class OpticalData
    {
        public List<Measure> Measures { get; set; } = new List<Measure>();

        public PMMeasureCollection PMMeasures { get; set; } = new PMMeasureCollection();

        /// <summary>
        /// The data as an XML measurement document.
        /// </summary>
        /// <param name="includeImages">True to embed the images (base64).</param>
        /// <param name="compact">True for XML without indentation.</param>
        public OpticalMeasurement ToDataContractMeasurement(bool includeImages, bool compact)
        {
            return new OpticalMeasurement(OpticalDataDocument.ToXml(this, includeImages, compact), compact);
        }
    }
}
