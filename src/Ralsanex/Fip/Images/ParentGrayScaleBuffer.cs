namespace Ralsanex.Fip.Images
{
	/// <summary>
	/// The full-sensor gray-scale image received from the probe, one byte a pixel.
	/// Its bytes are refilled for each capture of the same sensor, and the fiber images are extracted from it.
	/// </summary>
	public class ParentGrayScaleBuffer : GrayScaleBuffer
	{
		/// <summary>
		/// The whole array, from offset 0, is the image; the constructor checks it holds width ×
		/// height bytes.
		/// </summary>
		public ParentGrayScaleBuffer(byte[] buffer, int width, int height)
			: base(buffer, width, height)
		{
		}
	}
}
