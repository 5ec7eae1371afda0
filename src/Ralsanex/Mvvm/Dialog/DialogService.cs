/*
 * Base dialog service that turns a message into dialog info and shows it. Subclasses supply
 * GetDialogInfo, which builds the info from a message, and ShowDialog, which displays it.
 * ShowDialogAndWait sets a response callback on the info, shows it, then blocks until that
 * callback runs. The nested DialogInfoBase maps the user's chosen button text onto a
 * DialogResponse and then invokes the stored callback.
 */
using System;
using System.Linq;
using System.Threading;

namespace Ralsanex.Mvvm.Dialog
{
    public abstract class DialogService<TMessage>
    {
        #region Implementation

        public void ShowDialog(TMessage message)
        {
            var dialogInfo = GetDialogInfo(message);
            ShowDialog(dialogInfo);
        }

        public IDialogInfo ShowDialogAndWait(TMessage message)
        {
            var dialogInfo = GetDialogInfo(message);
            return ShowDialogAndWait(dialogInfo);
        }

        /// <summary>
        /// Blocks the calling thread until a response arrives, so it refuses to run on the UI
        /// thread.
        /// </summary>
        public IDialogInfo ShowDialogAndWait(IDialogInfo dialogInfo)
        {
            if (TaskRunner.Current.IsOnUiThread())
                throw new Exception("could not wait on UI thread");

            using (var resetEvent = new AutoResetEvent(false))
            {
                // Replaces any callback set earlier, because the info holds only one callback.
                dialogInfo.SetResponseCallback(info => resetEvent.Set());

                ShowDialog(dialogInfo);

                // Returns only after SetDialogResponse has invoked the callback.
                resetEvent.WaitOne();
                return dialogInfo;
            }
        }

        public abstract void ShowDialog(IDialogInfo dialogInfo);
        public abstract IDialogInfo GetDialogInfo(TMessage message);

        #endregion

        protected abstract class DialogInfoBase : IDialogInfo
        {
            #region Implementation of IDialogInfo

            public string Title { get; set; }
            public string Message { get; set; }
            public string Ok { get; protected set; }
            public string Cancel { get; protected set; }
            public string Destroy { get; protected set; }
            public DialogResponse Response { get; protected set; }
            public string OtherResponse { get; protected set; }
            public string[] OtherChoices { get; set; }

            /// <summary>
            /// The single callback; SetResponseCallback overwrites it.
            /// </summary>
            private Action<IDialogInfo> _onUserChoice;
            public void SetResponseCallback(Action<IDialogInfo> onUserChoice)
            {
                _onUserChoice = onUserChoice;
            }

            /// <summary>
            /// Matches the text against Ok, Cancel and Destroy in that order, then against
            /// OtherChoices. For example, "Retry" found in OtherChoices gives Response Other and
            /// OtherResponse "Retry".
            /// </summary>
            public void SetDialogResponse(string response)
            {
                // With no callback set, nothing is recorded.
                if (_onUserChoice == null)
                    return;
                
                if (response == Ok)
                    Response = DialogResponse.Ok;
                else if (response == Cancel)
                    Response = DialogResponse.Cancel;
                else if (response == Destroy)
                    Response = DialogResponse.Destroy;
                else if (OtherChoices.Contains(response))
                {
                    Response = DialogResponse.Other;
                    OtherResponse = response;
                }

                // Fires even when the text matched no choice, leaving Response unchanged.
                _onUserChoice(this);
            }

            #endregion

            protected DialogInfoBase()
            {
                Response = DialogResponse.None;
            }
        }
    }
}
