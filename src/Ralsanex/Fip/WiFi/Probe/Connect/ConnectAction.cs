/*
 * Runs the "FastCon" handshake and fills a ConnectCommandValue with the probe's identity. The
 * payload is built once in the constructor; BufferReceived classifies the start of the reply and
 * sets ConnectionStatus for TRY, NAK or unknown replies, and SubmitBuffer parses identity only
 * from a full-length reply.
 */
using System;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.WiFi.Probe.LiveVideo;
using Ralsanex.Fip.WiFi.Tcp;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.Extensions;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.WiFi.Probe.Connect
{
	internal class ConnectAction : TcpDynamicCommandActionAck
	{
		/// <summary>
		/// Identity bytes expected after the acknowledgement, on top of the base receive length.
		/// </summary>
		private const int AckedCommandSize = 31;
		private int _ackedCommandSizeRemaining;

		public override int ReceiveLenght => AckedCommandSize + base.ReceiveLenght;

		public ConnectCommandValue CommandValue { get; set; }

		public ConnectAction(ILiveVideoStrategy liveVideoStrategy)
			: base("FastCon")
		{
			this._ackedCommandSizeRemaining = -1;
			this.SendTimeout = 15000;
			this.ReceiveTimeout = 15000;

			// Payload order: confirmed stream, confirmed factor, four false flags, 125, then
			// FiberType.SM and Tip.Male.
			var bytes = new[]
			{
				Convert.ToByte(liveVideoStrategy.ConfirmedStream),
				Convert.ToByte(liveVideoStrategy.ConfirmedFactor),
				Convert.ToByte(false),
				Convert.ToByte(false),
				Convert.ToByte(false),
				Convert.ToByte(false),
				Convert.ToByte(125),
				Convert.ToByte(FiberType.SM),
				Convert.ToByte(Tip.Male)
            };
			this.UpdateCommand(bytes);
		}

		protected override void DoProcess()
		{
			this._ackedCommandSizeRemaining = -1;
			base.DoProcess();
		}

		protected override int BufferReceived(byte[] buffer, int bufferOffset, int byteRead)
		{
			this._ackedCommandSizeRemaining = base.BufferReceived(buffer, bufferOffset, byteRead);
			// Keeps reading while fewer than three bytes separate ReceiveLenght and the remaining
			// count, as the reply cannot be classified yet.
			if (ReceiveLenght - _ackedCommandSizeRemaining < 3)
			{
				return _ackedCommandSizeRemaining;
			}

			if (IsBufferAck(buffer))
			{
				Mvvm.Log.LogInfo(this, "Connect == ACK");
				return _ackedCommandSizeRemaining;
			}
			else if (IsBufferTry(buffer))
			{
				CommandValue.ConnectionStatus = FipConnectionStatus.AttemptingConnection;
				Mvvm.Log.LogInfo(this, "Connect command: TRY");
				// TRY, NAK and unknown replies return 0 remaining bytes, so only an ACK goes on to
				// read the identity data.
				return 0;
			}
			else if (IsBufferNak(buffer))
			{
				CommandValue.ConnectionStatus = FipConnectionStatus.NoFip;
				Mvvm.Log.LogInfo(this, "Connect command: NAK");
				return 0;
			}
			else
			{
				CommandValue.ConnectionStatus = FipConnectionStatus.AttemptingConnection;
				Mvvm.Log.LogInfo(this, "Connect == NO CONNECT");
				return 0;
			}
		}

		protected override void SubmitBuffer(byte[] receivedBytes, int receiveSize)
		{
			base.SubmitBuffer(receivedBytes, receiveSize);

			// For example, the serial number is bytes 3 to 12 and the model bytes 13 to 24.
			if (receiveSize == ReceiveLenght)
			{
				CommandValue.SerialNumber = GetString(receivedBytes, 3, 10);
				CommandValue.Model = GetString(receivedBytes, 13, 12);
				// Versions are stored least significant first, so byte 28 is Major and byte 25
				// Revision.
				CommandValue.FirmwareVersion = new Version(receivedBytes[28], receivedBytes[27], receivedBytes[26], receivedBytes[25]);
				CommandValue.HardwareVersion = new Version(receivedBytes[32], receivedBytes[31], receivedBytes[30], receivedBytes[29]);
				CommandValue.IsChinaLock = receivedBytes[33] == 0x01;
				CommandValue.ProbeType = CommandValue.Model.GetProbeTypeFromName();

				Mvvm.Log.LogInfo(this, "Connect command Complete!");
				CommandValue.ConnectionStatus = FipConnectionStatus.Connected;
				return;
			}
			else if (CommandValue.ConnectionStatus == FipConnectionStatus.NoFip)
			{
				// do nothing
			}
			else
			{
				// A short reply keeps a NAK's NoFip status and otherwise leaves the connection
				// being attempted.
				CommandValue.ConnectionStatus = FipConnectionStatus.AttemptingConnection;
			}
		}
	}
}
