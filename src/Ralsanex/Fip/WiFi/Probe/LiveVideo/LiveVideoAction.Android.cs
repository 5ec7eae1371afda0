/*
 * Fetches live video frames with "GET_IMAGE" on the live video channel, as raw or JPEG per the
 * strategy's confirmed stream. Raw frames are a fixed 276 by 276 bytes; JPEG frames start with a
 * 4-byte little-endian length from which BufferReceived computes what remains. Each frame goes to
 * the command value passed to Process(LiveVideoCommandValue), and the strategy is updated once per
 * frame to measure frame rate.
 */
using System;

using Ralsanex.Fip.WiFi.Tcp;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.Api.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.LiveVideo
{
	internal class LiveVideoAction : TcpAction
	{
		public const int RawImageRows = 276;
		public const int RawImageColumns = 276;
		public const int LiveVideoRawImageSize = RawImageRows * RawImageColumns;
		public const int LiveVideoJpgHeaderSize = 4;
		private const int receiveTimeout = 200;

		private readonly ILiveVideoStrategy _liveVideoStrategy;
		private bool _newJpgImage;
		private int _currentJpgImageSize;
		private int _lastRemainingSize;
		private int _receivedLenght;
		private LiveVideoCommandValue _commandValue;
		private static int _logCount;


		public override TcpActionChannel Channel => TcpActionChannel.LiveVideo;
		public override int ReceiveLenght => this._receivedLenght;

		public LiveVideoAction(ILiveVideoStrategy liveVideoStrategy)
			: base("GET_IMAGE", SocketProviderBase.LiveVideoEndPoint)
		{
			this._liveVideoStrategy = liveVideoStrategy;
			this.CanSkip = true;
			this.ReceiveTimeout = 5000;
			this.ResetImage();
		}

		/// <summary>
		/// Gives the base Reset a delegate that calls onComplete with this action.
		/// </summary>
		public void Reset(Action<LiveVideoAction> onComplete)
		{
			base.Reset(delegate
			{
				onComplete(this);
			}, null);
		}

		protected override void DoProcess()
		{
			this.ResetImage();
			base.DoProcess();
		}

		protected override int BufferReceived(byte[] buffer, int bufferOffset, int byteRead)
		{
			// An empty read puts the action in error.
			if (byteRead == 0)
			{
				this.SetInError();
				return 0;
			}

			if (_liveVideoStrategy.ConfirmedStream == LiveVideoStreamType.Jpg)
			{
				if (_newJpgImage)
				{
					// For example, a header length of 1000 gives a total of 1004 bytes.
					_currentJpgImageSize = LiveVideoJpgHeaderSize + (buffer[0] | (buffer[1] << 8) | (buffer[2] << 16) | (buffer[3] << 24));
					_newJpgImage = false;
					_lastRemainingSize = _currentJpgImageSize;
					// Totals larger than a raw frame are rejected the same way as below.
					if (_lastRemainingSize > LiveVideoRawImageSize)
					{
						_lastRemainingSize = -1;
					}
				}
				else
				{
					// For 1004 total, offset 4 and 500 read, 500 bytes remain.
					_lastRemainingSize = _currentJpgImageSize - (bufferOffset + byteRead);
					if (_lastRemainingSize > LiveVideoRawImageSize)
					{
						_lastRemainingSize = -1; // force error
					}
				}

			}
			else
			{
				_lastRemainingSize = base.BufferReceived(buffer, bufferOffset, byteRead);
			}
			return _lastRemainingSize;
		}

		internal void Process(LiveVideoCommandValue commandValue)
		{
			this._commandValue = commandValue;
			this.Process();
		}

		protected override void SubmitBuffer(byte[] receivedBytes, int receiveSize)
		{
			base.SubmitBuffer(receivedBytes, receiveSize);

			if (!this.InError)
			{
				if (_liveVideoStrategy.ConfirmedStream == LiveVideoStreamType.Jpg)
				{
					// Without a parsed header the image size is 0.
					var imageSize = _currentJpgImageSize > 0 ? _currentJpgImageSize - LiveVideoJpgHeaderSize : 0;
					this._commandValue.SetJpegImage(receivedBytes, receiveSize, imageSize);
				}
				else
				{
					this._commandValue.SetRawImage(receivedBytes, receiveSize);
				}
			}
			// Runs even for frames in error.
			this._liveVideoStrategy.Update();
		}

		private void ResetImage()
		{
			this._lastRemainingSize = 0;
			this._newJpgImage = true;
			this._currentJpgImageSize = 0;

			// Raw reads the whole frame; JPEG first reads just the header so its length can be
			// parsed.
			if (_liveVideoStrategy.ConfirmedStream == LiveVideoStreamType.Raw)
			{
				_receivedLenght = LiveVideoRawImageSize;
			}
			else
			{
				_newJpgImage = true;
				this._receivedLenght = LiveVideoJpgHeaderSize;
			}

		}

		protected override void Log(string action)
		{
			// _logCount is static, so all instances share it: calls 1, 11, 21 and so on are
			// logged.
			_logCount %= 10;
			if (_logCount == 0)
			{
				base.Log(action);
			}
			_logCount++;
		}
    }
}
