/*
 * Base for fiber position commands that send two bytes, line count then fibers per line, after the
 * command name.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
	internal abstract class GetFiberPosAction : TcpActionAck
	{
		private readonly byte[] _buffer;

		protected GetFiberPosAction(string name) : base(name)
		{
			this._buffer = new byte[2]; // Line and FpL
		}

		protected override byte[] GetSendBytes()
	    {
		    return GetNameAndCommandBytes(_buffer);
	    }

		public void SetFiber(int linesCount, int fibersPerLine)
		{
			base.Reset();

			// Each value keeps only its low 8 bits, so 300 becomes 44.
			unchecked
			{
				this._buffer[0] = (byte)linesCount;
				this._buffer[1] = (byte)fibersPerLine;
			}
		}
    }
}
