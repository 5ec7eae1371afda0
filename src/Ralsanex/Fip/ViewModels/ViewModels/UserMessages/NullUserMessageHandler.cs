using System;
using Ralsanex.Fip.Models.UserMessages;

namespace Ralsanex.Fip.ViewModels.ViewModels.UserMessages
{
    /// <summary>
    /// Class NullUserMessageHandler.
    /// </summary>

    public class NullUserMessageHandler : UserMessageViewModelBase
    {
        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <param name="messageType">Type of the message.</param>

        public override void SetMessage(UserMessageType messageType)
        {
        }

        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <param name="message">The message.</param>

        public override void SetMessage(UserMessageDetail message)
        {
        }

        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <param name="messageType">Type of the message.</param>
        /// <param name="onAnswer">The on answer.</param>

        public override void SetMessage(UserMessageType messageType, Action<MessageType> onAnswer)
        {
        }

        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="onAnswer">The on answer.</param>

        public override void SetMessage(UserMessageDetail message, Action<MessageType> onAnswer)
        {
        }

        /// <summary>
        /// Dismisses the specified message.
        /// </summary>
        /// <param name="message">The message.</param>

        public override void Dismiss(UserMessageDetail message)
        {
        }

        /// <summary>
        /// Completes the message.
        /// </summary>
        /// <param name="message">The message.</param>

        public override void CompleteMessage(UserMessageDetail message)
        {
            // A completion with no answer is forwarded with MessageType.None, so both
            // CompleteMessage overloads end in the same Complete call.
            CompleteMessage(message, MessageType.None);
        }

        /// <summary>
        /// Completes the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="answer">The answer.</param>

        public override void CompleteMessage(UserMessageDetail message, MessageType answer)
        {
            // A null message is ignored. This is the only member here that acts: messages are
            // never shown, but one handed in is still completed with the given answer.
            message?.Complete(answer);
        }

        /// <summary>
        /// Pause this instance.
        /// </summary>

        public override void Pause()
        {
        }

        /// <summary>
        /// Unpause this instance.
        /// </summary>

        public override void Unpause()
        {

        }
    }
}
