#if ANDROID
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;


namespace Ralsanex.Fip.Api.Fip.Simulator
{
	internal class FipCommandHandler
	{
	    protected byte[] Buffer { get; private set; }
		protected int Offset { get; set; }

		private readonly Dictionary<string, Action> _commands;
		private int[] _cmdLengths;
		private int _minLength;
		private int _maxLength;

		protected static readonly byte[] Acknowledge = Encoding.UTF8.GetBytes("Ack");

		private byte[] _preamble;
		private byte[] _response;
		private bool _padResponse;

	    public FipCommandHandler()
	    {
	        _commands = new Dictionary<string, Action>();
	    }

	    protected void AddCommands(Dictionary<string, Action> commands)
	    {
	        foreach (KeyValuePair<string, Action> command in commands)
	        {
	            _commands.Add(command.Key, command.Value);
	        }

	        _cmdLengths = _commands.Keys.Select(x => x.Length).Distinct().OrderBy(x => x).ToArray();
	        _minLength = _commands.Min(x => x.Key.Length);
	        _maxLength = _commands.Max(x => x.Key.Length);
	    }
		
		internal void AcceptRequest(byte[] buffer)
		{
		    int len = 0;

		    // buffer fill not perfect, garbage after the command is seen
		    int max = Math.Min(buffer.Length, _maxLength);
			while (len < max && buffer[len] < 127 && char.IsLetter((char) buffer[len]))
				len++;

			string cmd = Encoding.UTF8.GetString(buffer, 0, len);
		    this.Buffer = buffer;

			string commandString = cmd;
			while (len >= _minLength)
			{
				if (_commands.ContainsKey(commandString))
				{
					if (_commands[commandString] != null)
					{
						this.Offset = len;
						_commands[commandString]();
					}
					else
						CommandNotImplemented(commandString);
					return;
				}
				len = _cmdLengths.LastOrDefault(x => x < len);
				commandString = commandString.Substring(0, len);
			}
			CommandNotFound(cmd);
		}

		internal int EmitResponse(byte[] buffer)
		{
 	        int len = 0;

			if (_preamble != null)
			{
                Array.Copy(_preamble, 0, buffer, 0, _preamble.Length);
			    len += _preamble.Length;
			}

			Array.Copy(_response, 0, buffer, len, _response.Length);
			len += _response.Length;
			_response = null;

			// full buffer fill, not exact(proper) length
			if (_padResponse)
			{
				_padResponse = false;
				return buffer.Length;
			}

			return len;
        }

        protected void SetResponse(byte[] preamble, byte[] response)
        {
            _preamble = preamble;
            _response = response;
		}

        protected void SetResponse(byte[] response)
        {
            _preamble = null;
            _response = response;
		}

		protected void SetResponse(string response)
		{
			_preamble = null;
			_response = Encoding.UTF8.GetBytes(response);
			_padResponse = true;
		}

		private void CommandNotImplemented(string cmd)
		{
			if (Debugger.IsAttached)
				Debugger.Break();
		}

		private void CommandNotFound(string cmd)
		{
			if (Debugger.IsAttached)
				Debugger.Break();
		}
	}
}
#endif
