using System.Drawing;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.TestConfiguration;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// Result of the analysis of one end-face image.
    /// </summary>
    public class AnalysisResult
    {
        public bool Pass { get; set; }

        public AnalysisError AnalysisError { get; set; }

        /// <summary>
        /// Center of the fiber in the capture image, in pixels.
        /// </summary>
        public Point FiberCenter { get; set; }

        /// <summary>
        /// Must be above 0 for the overlay to draw zone rings or imperfections.
        /// </summary>
        public double MicrometerPerPixel { get; set; }

        /// <summary>
        /// All fields are values (Point is a struct), so the copy is independent.
        /// </summary>
        public AnalysisResult Clone() => (AnalysisResult)MemberwiseClone();
    }
}
