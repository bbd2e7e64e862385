using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// InProgress is zero, so a flag test such as HasFlag(InProgress) is always true; compare it
    /// for equality instead.
    /// </summary>
    [Flags]
    public enum SessionLoadState
    {
        InProgress = 0,
        Error = 1 << 0,
        Success = 1 << 1,
    }
}
