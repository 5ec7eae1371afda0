/*
 * Downloads a full grayscale sensor image: a 4-byte preamble holding big-endian width and height,
 * then 2560 × 1920 = 4,915,200 pixel bytes. The pixels are copied into a buffer kept across
 * downloads and wrapped once in a ParentGrayScaleBuffer, which later downloads rewind and reuse.
 * GetMpoImage runs one download and builds a drawable from it, or returns null on error.
 */
using System;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.WiFi.Tcp;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Api.Fip.WiFi.Tcp;
using Ralsanex.Fip.Api.Measure;

namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
	internal abstract class GetMpoImageAction : TcpAction
	{
        public const int PreambleSize = 4;
        public const int Width = 2560;
        public const int Height = 1920;
		public const int Size = Width * Height;
		private byte[] _currentBuffer;
		private ParentGrayScaleBuffer grayScaleBuffer;


		public override int ReceiveLenght => PreambleSize + Size;

		protected GetMpoImageAction(string name) : base(name)
	    {
	    }

	    public override TcpActionChannel Channel =>
		    SocketProviderBase.Current.SecondaryChannelEnable
			    ? TcpActionChannel.Secondary
			    : TcpActionChannel.Primary;


		protected override void SubmitBuffer(byte[] receivedBytes, int receiveSize)
        {
	        // For example, preamble bytes 0A 00 07 80 give width 2560 and height 1920.
	        var cmdWidth = (receivedBytes[0] << 8) | receivedBytes[1];
	        var cmdHeight = (receivedBytes[2] << 8) | receivedBytes[3];

			if (this._currentBuffer == null)
			{
				_currentBuffer = new byte[Size];
			}
			Array.Copy(receivedBytes, PreambleSize, _currentBuffer, 0, Size);

			if (grayScaleBuffer == null)
			{
				grayScaleBuffer = new ParentGrayScaleBuffer(_currentBuffer, cmdWidth, cmdHeight) { Name = this.Name };
			}
			else
			{
				grayScaleBuffer.Rewind();
			}

			// The base receives the pixels without the preamble.
			base.SubmitBuffer(_currentBuffer, Size);
        }

		public ICmaxDrawable GetMpoImage()
		{
			this.Reset();
			this.Process();
			return InError || _currentBuffer == null ? null : DrawingImage.CreateWithGrayScale(grayScaleBuffer).ToDrawable();
		}
	}
}
