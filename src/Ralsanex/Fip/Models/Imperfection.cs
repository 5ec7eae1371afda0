namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// A flaw found on a fiber end-face, positioned in pixels of the capture image.
    /// </summary>
    public abstract class Imperfection
    {
        /// <summary>
        /// X and Y are image pixels while Size is micrometers, so the two must not be mixed in
        /// arithmetic.
        /// </summary>
        public double X { get; set; }

        public double Y { get; set; }

        /// <summary>
        /// Size graded against the criteria, in micrometers (diameter of a defect, width of a scratch).
        /// </summary>
        public double Size { get; set; }
    }

    /// <summary>
    /// A pit, particle or chip.
    /// </summary>
    public class Defect : Imperfection
    {
    }

    /// <summary>
    /// A linear flaw, from (X, Y) to (EndX, EndY).
    /// </summary>
    public class Scratch : Imperfection
    {
        /// <summary>
        /// The end point is in the same pixel space as X and Y.
        /// </summary>
        public double EndX { get; set; }

        public double EndY { get; set; }
    }
}
