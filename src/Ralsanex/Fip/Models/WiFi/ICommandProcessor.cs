/*
 * Processes a command given its type and value. It also exposes an AckCommandValue and raises an
 * InError event.
 */
using System;

namespace Ralsanex.Fip.Models.WiFi
{
    public interface ICommandProcessor
    {
        AckCommandValue AckCommandValue { get; }

        event EventHandler InError;

        void ProcessCommand(CommandType commandType, CommandValue commandValue);
    }
}
