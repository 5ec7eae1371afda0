namespace Ralsanex.Fip.Images
{
	/// <summary>
	/// A full-sensor gray-scale image (one byte a pixel, row after row) received from the probe.
	/// The buffer is kept and filled again for the next capture; <see cref="Rewind"/> makes it readable from its start again.
	/// </summary>
	public class ParentGrayScaleBuffer
	{
		public ParentGrayScaleBuffer(byte[] buffer, int width, int height)
		{
			Buffer = buffer;
			Width = width;
			Height = height;
		}

		public string Name { get; set; }

		public byte[] Buffer { get; private set; }

		public int Width { get; private set; }

		public int Height { get; private set; }

		/// <summary>
		/// Index of the next pixel to read.
		/// </summary>
		public int Position { get; set; }

		public void Rewind()
		{
			Position = 0;
		}
	}
}
