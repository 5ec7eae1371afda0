/*
 * Shows user messages and raises property change notifications for CurrentMessage. A message is
 * given by type or by detail, optionally with a callback that receives the MessageType answer.
 * Messages can be dismissed or completed, with or without an answer, and the handler can be paused
 * and unpaused.
 */
using System;
using System.ComponentModel;
using Ralsanex.Fip.Resources;

namespace Ralsanex.Fip.Models.UserMessages
{
    public interface IUserMessageHandler : INotifyPropertyChanged
    {
        UserMessageDetail CurrentMessage { get; }

        void SetMessage(UserMessageType messageType);

        void SetMessage(UserMessageDetail message);

        void SetMessage(UserMessageType messageType, Action<MessageType> onAnswer);

        void SetMessage(UserMessageDetail message, Action<MessageType> onAnswer);

        void Dismiss(UserMessageDetail message);

        void CompleteMessage(UserMessageDetail message);

        void CompleteMessage(UserMessageDetail message, MessageType answer);

        void Pause();

        void Unpause();
    }
}
