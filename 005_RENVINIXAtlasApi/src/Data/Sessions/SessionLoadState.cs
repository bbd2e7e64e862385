/*
 * Flag set describing the outcome of a session load.
 */
using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    [Flags]
    public enum SessionLoadState
    {
        /// <summary>
        /// InProgress is zero, so HasFlag(InProgress) is true for every value; test it with
        /// equality instead, and note that None is a bit of its own, not zero.
        /// </summary>
        InProgress = 0,
        Error = 1 << 0,
        Success = 1 << 1,
        // Names other versions use.
        AlreadyLoaded = 1 << 2,
        Empty = 1 << 3,
        Failed = 1 << 4,
        Loaded = 1 << 5,
        None = 1 << 6,
        Successful = 1 << 7
    }
}
