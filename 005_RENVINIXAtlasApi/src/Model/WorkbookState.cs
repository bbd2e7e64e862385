using System;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    /// Temp (0x40) breaks the 0x00N style of the other values and 0x400 is unused; every member is
    /// still a single bit.
    /// </summary>
    [Flags]
    public enum WorkbookState
    {
        Loaded = 0x001,
        Dirty = 0x002,
        New = 0x004,
        Cloned = 0x008,
        ModelLoaded = 0x0010,
        Saved = 0x020,
        Temp = 0x40,
        Closing = 0x80,
        Preview = 0x100,
        SessionLoading = 0x200,
        Saving = 0x800
    }
}
