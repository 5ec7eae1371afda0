namespace Ralsanex.Fip.Images.Streaming
{
    /// <summary>
    /// How the images of read measure files are loaded.
    /// </summary>
    public static class CmaxImageFactory
    {
        /// <summary>
        /// One setting for the whole process: every reader that checks it sees the current value.
        /// </summary>
        public static CmaxImageFactoryOptions ImageFactoryOptions { get; set; } = new CmaxImageFactoryOptions();
    }

    /// <summary>
    /// Options of <see cref="CmaxImageFactory"/>.
    /// </summary>
    public class CmaxImageFactoryOptions
    {
        /// <summary>
        /// True to keep the images of read files encoded and decode each one when it is shown.
        /// </summary>
        public bool UseImageStreamer { get; set; }
    }
}
