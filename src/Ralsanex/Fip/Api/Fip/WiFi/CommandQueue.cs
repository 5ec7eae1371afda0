/*
 * Coalesces pending commands by type, so only the latest value for each type reaches the command
 * processor. PushCommand stores or replaces a value. ProcessCommands moves a snapshot into a
 * buffer under the lock, then hands items to the processor one at a time outside the lock, so
 * pushes are not blocked meanwhile. Dispose stops accepting commands and drops everything pending.
 */
using System;
using System.Collections.Generic;
using Ralsanex.Fip.Models.WiFi;

namespace Ralsanex.Fip.Api.Fip.WiFi
{
    internal class CommandQueue : IDisposable
    {
        private readonly ICommandProcessor _commandProcessor;
        /// <summary>
        /// At most one pending value per command type.
        /// </summary>
        private readonly Dictionary<CommandType, CommandValue> _commands;
        private readonly List<KeyValuePair<CommandType, CommandValue>> _commandsBuffer;
        private bool _canProcessCommands;
        private readonly object _commandsLock;

        public CommandQueue(ICommandProcessor commandProcessor)
        {
            _commandProcessor = commandProcessor;
            _commands = new Dictionary<CommandType, CommandValue>();
            _commandsBuffer = new List<KeyValuePair<CommandType, CommandValue>>();
            _canProcessCommands = true;
            _commandsLock = new object();
        }

        public void PushCommand(CommandType commandType, CommandValue commandValue)
        {
            lock (_commandsLock)
            {
                if (!_canProcessCommands)
                    return;

                // A second push of the same type before processing replaces the first; for
                // example, brightness 40 then 60 sends only 60.
                if (_commands.ContainsKey(commandType))
                    _commands[commandType] = commandValue;
                else
                    _commands[commandType] = commandValue;
            }
        }

        public void ProcessCommands()
        {
            lock (_commandsLock)
            {
                if (!_canProcessCommands)
                    return;

                foreach (var kvp in _commands)
                    _commandsBuffer.Add(kvp);

                _commands.Clear();
            }

            // The processor is called outside the lock. A Dispose during the loop clears the
            // buffer, and the recheck under the lock then ends the loop.
            while (_commandsBuffer.Count > 0)
            {
                KeyValuePair<CommandType, CommandValue> kvp;

                lock (_commandsLock)
                {
                    if (_commandsBuffer.Count == 0)
                        break;

                    kvp = _commandsBuffer[0];
                    // Removes the entry just read from the front of the buffer.
                    _commandsBuffer.Remove(kvp);
                }

                _commandProcessor.ProcessCommand(kvp.Key, kvp.Value);
            }
        }

        public void Dispose()
        {
            lock (_commandsLock)
            {
                _canProcessCommands = false;
                _commands.Clear();
                _commandsBuffer.Clear();
            }
        }
    }
}
