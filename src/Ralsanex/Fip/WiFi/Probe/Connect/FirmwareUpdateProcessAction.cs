/*
 * Pushes firmware bytes from the validator to the device as a size, then the bytes, then the
 * "Update" command, each of which must be acknowledged. Any failed step sets InError, Failed and
 * Completed and stops; success waits 20 seconds before setting Completed with Failed cleared.
 * Completed therefore marks the end of the attempt either way, and Failed gives its outcome.
 */
using System.IO.Compression;

using Ralsanex.Mvvm;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.WiFi.Probe.Buffer;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.WiFi.Probe.Connect
{
    internal class FirmwareUpdateProcessAction
    {
		private readonly ActionFactory _actionFactory;
		private readonly WiFiFirmwareValidatorBase _firmwareValidator;

		public FirmwareUpdateProcessAction(ActionFactory actionFactory, WiFiFirmwareValidatorBase firmwareValidator)
		{
			_actionFactory = actionFactory;
			_firmwareValidator = firmwareValidator;
		}

		public void Update(FirmwareCommandValue commandValue)
		{
			byte[] fileBytes;
			fileBytes = _firmwareValidator.GetFirmwareBytes();

			var sizeAction = _actionFactory.Get<SetInputBufferSizeAction>();
			// Started is set before any transfer, so it stays true after a failure.
			commandValue.Value.Started = true;
			
			sizeAction.SetBuffer(fileBytes);
	
			sizeAction.Process();

			if (!sizeAction.IsAck || sizeAction.InError)
			{
				SetInError(commandValue);
				return;
			}

			var bufferAction = _actionFactory.Get<SetInputBufferAction>();
			bufferAction.SetBuffer(fileBytes);
			bufferAction.Process();
			if (!bufferAction.IsAck || bufferAction.InError)
			{
				SetInError(commandValue);
				return;
			}

			var action = _actionFactory.Get<FirmwareUpdateAction>();
			action.Process();
			if (!action.IsAck || action.InError)
			{
				SetInError(commandValue);
				return;
			}

			// Waits 20000 ms after the Update acknowledgement before reporting completion.
			TaskRunner.Current.Sleep(20000);
			commandValue.Value.Failed = false;
			commandValue.Value.Completed = true;
		}

		private void SetInError(FirmwareCommandValue commandValue)
		{
			commandValue.InError = true;
			commandValue.Value.Failed = true;
			commandValue.Value.Completed = true;
		}
	}
}
