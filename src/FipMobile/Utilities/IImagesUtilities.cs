namespace FipMobile.Utilities
{
    /// <summary>
    /// Image work done by the platform.
    /// </summary>
    public interface IImagesUtilities
    {
        /// <summary>
        /// Returns new JPEG bytes; the input array is passed in and a result returned.
        /// </summary>
        byte[] ScaleImageJpeg(byte[] bytes, float percentage, int quality);
    }
}
