/*
 * Flag set of options combined to steer a session load, with each member except None on its own
 * bit, from 1 up to 1 << 24.
 */
using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    [Flags]
    public enum SessionLoadStrategy
    {
        /// <summary>
        /// None is zero, the value when no option is set; options combine with bitwise OR, for
        /// example ActiveSet | NewSet is 1 + 512 = 513.
        /// </summary>
        None = 0,
        ActiveSet = 1 << 0,
        ForceSetName = 1 << 1,
        AppendSession = 1 << 2,
        OverlaySession = 1 << 3,
        HideSession = 1 << 4,
        ForceSetNumber = 1 << 5,
        Overwrite = 1 << 6,
        ReplaceCompositeSession = 1 << 7,
        SetAsPrimary = 1 << 8,
        NewSet = 1 << 9,
        CompleteBatchLoad = 1 << 10,
        // Names other versions use.
        AllChildSessions = 1 << 11,
        Append = 1 << 12,
        Archive = 1 << 13,
        Background = 1 << 14,
        EntireSession = 1 << 15,
        Explicit = 1 << 16,
        MarkAsPrimary = 1 << 17,
        PromoteToPrimary = 1 << 18,
        Replace = 1 << 19,
        SessionReference = 1 << 20,
        Specific = 1 << 21,
        UnloadExistingParent = 1 << 22,
        UseBatchCompareOverwrite = 1 << 23,
        /// <summary>
        /// The highest bit used is 24, so every combination fits in a 32-bit int without reaching
        /// the sign bit.
        /// </summary>
        UseBatchComparePromote = 1 << 24
    }
}
