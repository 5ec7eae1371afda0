/*
 * Flags enum for a test's result and save status, so its bits can be combined. Many later names
 * are aliases that reuse an existing bit. For example, Completed, Refused, Load and IsCmaxSaved
 * are all 0x02 and cannot be told apart at run time.
 */
using System;

namespace Ralsanex.Fip.Models.Tests
{
    [Flags]
    public enum FipTestState
    {
        NoResult = 0x00,
        HaveResult = 0x01,
        Saved = 0x02,
        Redo = 0x04,
        SaveError = 0x08,
        Validate = 0x10,
        CustomName = 0x20,
        Dirty = 0x80,
        NotAvailable = 0x100,
        TestFlow = 0x200,
        /// <summary>
        /// No name from here on adds a bit: Loaded and ReloadedFromDb both equal 0x01 | 0x02 =
        /// 0x03.
        /// </summary>
        NotMeasured = NoResult,
        Measured = HaveResult,
        Analyzed = HaveResult,
        Completed = Saved,
        IsCmaxSaved = Saved,
        Refused = Saved, // its file is written (a new name moves it)
        Load = Saved,
        Loaded = HaveResult | Saved,
        ReloadedFromDb = HaveResult | Saved,
        Failed = SaveError,
        Faulty = SaveError,
        TestFlowRedoFip = Redo
    }
}
