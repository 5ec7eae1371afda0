/*
 * Flags enum for message buttons and answers, with one bit per button. Sets combine these bits, so
 * OkCancel is 1 | 2 = 3 and AbortRetryIgnore is 32 | 64 | 128 = 224.
 */
using System;

namespace Ralsanex.Fip.Models.UserMessages
{
    [Flags]
    public enum MessageType
    {
        None = 0,

        Ok = 1,

        Cancel = 2,

        Yes = 4,

        No = 8,

        DontShowAgain = 16,

        Abort = 32,

        Retry = 64,

        Ignore = 128,

        OkCancel = Ok | Cancel,

        YesNo = Yes | No,

        YesNoCancel = Yes | No | Cancel,

        AbortRetryIgnore = Abort | Retry | Ignore,
        /// <summary>
        /// From here on, most names alias existing values: ReportError, Confirmation and YES all
        /// equal Yes (4). Only Aux1 (512) adds a new bit.
        /// </summary>
        ReportError = Yes,
        Aux1 = 512,
        Empty = None,
        Unknown = None,
        Success = Ok,
        Confirmation = Yes,
        YES = Yes,
        CANCEL = Cancel,
        Right = Cancel,
        REDO = Retry
    }
}
