namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// Image (section) of a multi-fiber capture. Left, Middle and Right number the sections as the simulator's
    /// "LMR" sensor letters do (0, 1, 2); the middle section is the far field and the right one the near field,
    /// as MeasureMaker's sensor (L 0, R 1, M 2) and Field mappings say.
    /// </summary>
    public enum ImagePosition
    {
        Microscope = 0,
        FarField = 1,
        NearField = 2,
        Connector = 3,
        /// <summary>
        /// Each alias is the same value as the name above it, so a switch cannot list both, and
        /// ToString may give either name.
        /// </summary>
        Left = Microscope,
        Middle = FarField,
        Right = NearField,
        Both = Connector
    }
}
