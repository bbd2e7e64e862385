using System;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    /// Tells how a recorder treats its target composite session: replace it, append to it or create
    /// a new one.
    /// </summary>
    [Serializable]
    public enum RecorderMode
    {
        Replace,
        Append,
        Create,
        // Names other versions use for the same modes.
        ADD = Create,
        APPEND = Append,
        REPLACE = Replace
    }
}
