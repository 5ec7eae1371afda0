using System;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Mvvm;
using System.ComponentModel;

namespace Ralsanex.Fip.ViewModels.ViewModels.UserMessages
{
    /// <summary>
    /// This defines the basic things all User Message Views must have
    /// </summary>

    public abstract class UserMessageViewModelBase : BaseViewModel, IUserMessageHandler, INotifyPropertyChanged
    {
        /// <summary>
        /// The property current message
        /// </summary>
        public static string PropertyCurrentMessage = nameof(CurrentMessage);

        /// <summary>
        /// The current message
        /// </summary>
        private UserMessageDetail _currentMessage;

        /// <summary>
        /// Gets the current message.
        /// </summary>
        public UserMessageDetail CurrentMessage
        {
            get => _currentMessage;
            // Change notification is raised under the name held in PropertyCurrentMessage. The
            // setter is protected, so only derived handlers change the current message.
            protected set => this.ChangeProperty(PropertyCurrentMessage, value, ref _currentMessage);
        }

        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <param name="messageType">Type of the message.</param>

        public virtual void SetMessage(UserMessageType messageType)
        {
            // Every type-only overload builds its detail through CreateMessage and then hands it
            // on, so the detail-based overloads decide how it is shown.
            var message = UserMessageDetail.CreateMessage(messageType);
            // This is a virtual call. A derived class that overrides the one-argument detail
            // overload, as NullUserMessageHandler does, changes what this path does.
            SetMessage(message);
        }

        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <param name="message">The message.</param>

        public virtual void SetMessage(UserMessageDetail message)
        {
            // A null onAnswer is passed here, so every implementation of the abstract overload
            // must accept a missing callback.
            SetMessage(message, null);
        }

        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <param name="messageType">Type of the message.</param>
        /// <param name="onAnswer">The on answer.</param>
        public virtual void SetMessage(UserMessageType messageType, Action<MessageType> onAnswer)
        {
            var message = UserMessageDetail.CreateMessage(messageType);
            // The callback is kept and passed on, so the answer still reaches the caller when the
            // message comes from a type.
            SetMessage(message, onAnswer);
        }

        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="onAnswer">The on answer.</param>
        public abstract void SetMessage(UserMessageDetail message, Action<MessageType> onAnswer);

        /// <summary>
        /// Dismisses the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public abstract void Dismiss(UserMessageDetail message);

        /// <summary>
        /// Completes the message.
        /// </summary>
        /// <param name="message">The message.</param>
        public abstract void CompleteMessage(UserMessageDetail message);

        /// <summary>
        /// Completes the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="answer">The answer.</param>
        public abstract void CompleteMessage(UserMessageDetail message, MessageType answer);

        /// <summary>
        /// Pause this instance.
        /// </summary>
        public abstract void Pause();

        /// <summary>
        /// Unpause this instance.
        /// </summary>
        public abstract void Unpause();
    }
}
