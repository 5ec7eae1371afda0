/*
 * Sends a test configuration buffer to the device in three acknowledged steps: its length, its
 * bytes, then the "TestConfig" command. A step that is not acknowledged or ends in error stops the
 * sequence and flags the command value as in error; success leaves the command value unchanged.
 */
using Ralsanex.Fip.WiFi.Probe.Analysis;
using Ralsanex.Fip.WiFi.Probe.Buffer;
using Ralsanex.Fip.Models.WiFi;

namespace Ralsanex.Fip.WiFi.Probe.Analysis
{
    public class TestConfigProcessAction
    {
		private readonly ActionFactory _actionFactory;
		

		public TestConfigProcessAction(ActionFactory actionFactory)
		{
			_actionFactory = actionFactory;
		}
		
		public void Update(TestConfigCommandValue commandValue)
		{
			var sizeAction = _actionFactory.Get<SetInputBufferSizeAction>();
			var buffer = commandValue.Value;
			sizeAction.SetBuffer(buffer);
			sizeAction.Process();
			if (!sizeAction.IsAck || sizeAction.InError)
			{
				SetInError(commandValue);
				return;
			}

			var bufferAction = _actionFactory.Get<SetInputBufferAction>();
			bufferAction.SetBuffer(buffer);
			bufferAction.Process();
			if (!bufferAction.IsAck || bufferAction.InError)
			{
				SetInError(commandValue);
				return;
			}

			var action = _actionFactory.Get<TestConfigAction>();
			action.Process();
			if (!action.IsAck || action.InError)
			{
				SetInError(commandValue);
				return;
			}
		}

		private void SetInError(TestConfigCommandValue commandValue)
		{
			commandValue.InError = true;
		}

    }
}
