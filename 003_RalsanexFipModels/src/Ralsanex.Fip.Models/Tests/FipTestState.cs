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
        SaveError = 0x08
    }
}
