using System;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    /// Temp (0x40) breaks the 0x00N style of the other values; every member is a single bit, and
    /// IsLoading is another name for SessionLoading. Modified marks a workbook recovered from a
    /// temporary file, which is saved to a path the user chooses.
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
        Saving = 0x800,
        // Members other versions use.
        EditMode = 0x400,
        Editing = 0x1000,
        PeakPrt = 0x2000,
        PeakStl = 0x4000,
        Printing = 0x8000,
        Standalone = 0x10000,
        Streaming = 0x20000,
        Unsaved = 0x40000,
        LoadInProgress = 0x80000,
        Busy = 0x100000,
        Modified = 0x200000,
        IsLoading = SessionLoading
    }
}
