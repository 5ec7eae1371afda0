/*
 * Polls the device with a "PollAS" command and reads a single status byte, which subclasses map to
 * in-progress and complete values through the constructor. Each reply updates Completed,
 * InProgress and AnalysisError, and a running poll count puts the action in error once it passes a
 * limit chosen by the status. Reset should run before a new polling sequence because the count and
 * flags carry over from reply to reply.
 */
using Ralsanex.Fip.WiFi.Tcp;

namespace Ralsanex.Fip.WiFi.Probe.Analysis
{
    internal abstract class GetImageStatusActionBase : TcpAction
    {
		private int _inProgressCount;
		private int _maxInProgressPollingBeforeError;
		private int _maxUnreceivedCommandBeforeError;
		private readonly int _inProgressValue;
		private readonly int _completeValue;

		public override int ReceiveLenght => 1;
		public bool Completed { get; private set; }
		public bool InProgress { get; private set; }
		public bool AnalysisError { get; private set; }

		protected GetImageStatusActionBase(int inProgressValue, int completeValue) : base("PollAS")
	    {
			_inProgressValue = inProgressValue;
		    _completeValue = completeValue;
			this._maxInProgressPollingBeforeError = 100;
	        this._maxUnreceivedCommandBeforeError = 5;
		}

		public override void Reset()
		{
			this._inProgressCount = 0;
			this._maxInProgressPollingBeforeError = 100;
			this._maxUnreceivedCommandBeforeError = 5;
			this.InProgress = false;
			this.Completed = false;
			this.AnalysisError = false;
			base.Reset();
		}

		protected override void SubmitBuffer(byte[] receivedBytes, int receiveSize)
        {
            base.SubmitBuffer(receivedBytes, receiveSize);
			Completed = false;
			// Counts every reply since the last Reset, whatever its status, so the limit below is
			// compared against the total number of polls.
			_inProgressCount++;

			int errorCountMax = 0;

			byte pollStatus = receivedBytes[0];

			if (pollStatus == _completeValue)
			{
				InProgress = false;
				Completed = true;
				Mvvm.Log.LogInfo(this, "PollAS => Ready");
				return;
			}
			else if (pollStatus == _inProgressValue)
			{
				InProgress = true;
				errorCountMax = _maxInProgressPollingBeforeError;
				Mvvm.Log.LogInfo(this, "PollAS => In progress");
			}
			else if (pollStatus == 0x00)
			{
				InProgress = false;
				errorCountMax = _maxUnreceivedCommandBeforeError;
				Mvvm.Log.LogInfo(this, "PollAS => Not received");
			}
			else if (pollStatus == 0x03 || pollStatus == 0x04)
			{
				InProgress = false;
				Completed = true;
				AnalysisError = true;
				Mvvm.Log.LogInfo(this, "PollAS => Analysis error");
				return;
			}

			// Any other status leaves errorCountMax at 0, so the action goes into error on that
			// reply; likewise 101 in-progress replies pass the limit of 100.
			if (_inProgressCount > errorCountMax)
			{
				Mvvm.Log.LogInfo(this, "PollAS => Failed");
				SetInError();
			}
        }
    }
}
