/*
 * Exception that carries a UserMessageType; its message is left at the default because the
 * constructor passes no text to base.
 */
using System;

namespace Ralsanex.Fip.Models.UserMessages
{
    public class UserMessageTypeException : Exception{
        public UserMessageType MessageType { get; private set; }

        public UserMessageTypeException(UserMessageType messageType)
         : base()
        {
            MessageType = messageType;
        }
    }
}
