/*
 * Dialog data and its response channel: texts, user choices, and the recorded answer.
 */
using System;

namespace Ralsanex.Mvvm.Dialog
{
    public interface IDialogInfo
    {
        string Title { get; set; }
        string Message { get; set; }
        string Ok { get; }
        string Cancel { get; }
        string Destroy { get; }
        DialogResponse Response { get; }
        string OtherResponse { get; }
        string[] OtherChoices { get; set; }

        void SetResponseCallback(Action<IDialogInfo> onUserChoice);
        /// <summary>
        /// Records the user's chosen button text and notifies the callback.
        /// </summary>
        void SetDialogResponse(string response);
    }
}
