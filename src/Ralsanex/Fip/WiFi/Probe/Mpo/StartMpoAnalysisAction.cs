/*
 * Sends "AnalysisFFFS" with five bytes: X and Y as 16-bit little-endian values, then the field as
 * one byte.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Mpo
{
    internal class StartMpoAnalysisAction : TcpActionAck
    {
		private readonly byte[] _buffer;

		public StartMpoAnalysisAction():base("AnalysisFFFS")
	    {
			this._buffer = new byte[5];
		}

		public void SetFiber(int positionX, int positionY, int field)
		{
			// For example, an X of 1000 is stored as E8 03; bits above the low 16 are dropped.
			this._buffer[0] = (byte)positionX;
			this._buffer[1] = (byte)(positionX >> 8);
			this._buffer[2] = (byte)positionY;
			this._buffer[3] = (byte)(positionY >> 8);
			this._buffer[4] = (byte)field;
		}

	    protected override byte[] GetSendBytes()
	    {
		    return GetNameAndCommandBytes(_buffer);
	    }
    }
}
