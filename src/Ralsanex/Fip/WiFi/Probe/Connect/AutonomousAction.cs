/*
 * Sends "SStandAlone" with one byte from the command's SetAutonomous flag and reports the outcome
 * through Parameters.Complete, true only when the reply was acknowledged. CommandValue must be
 * assigned before processing because sending, receiving and error handling all read it.
 */
using System;
using Ralsanex.Fip.WiFi.Tcp;
using Ralsanex.Fip.Models.WiFi;

namespace Ralsanex.Fip.WiFi.Probe.Connect
{
    internal class AutonomousAction : TcpActionAck
    {
	    public AutonomousCommandValue CommandValue { get; set; }

		public AutonomousAction()
			: base("SStandAlone")
		{
		}

        protected override byte[] GetSendBytes()
        {
            var command = this.UpdateCommand(this.Name,
                                             new[] { Convert.ToByte(CommandValue.Parameters.SetAutonomous) });
		    return this.EncodeString(command);
	    }

        protected override void SubmitBuffer(byte[] receivedBytes, int receiveSize)
        {
			base.SubmitBuffer(receivedBytes, receiveSize);
			CommandValue.Parameters.Complete(IsAck);
		}

		/// <summary>
		/// Completes the parameters with false before the base error handling runs.
		/// </summary>
		protected override void SetInError()
		{
			CommandValue.Parameters.Complete(false);
			base.SetInError();
		}
	}
}
