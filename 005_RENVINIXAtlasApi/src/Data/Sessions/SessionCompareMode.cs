using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// The Description text is what the user sees, so renaming a member leaves the shown label
    /// unchanged.
    /// </summary>
    public enum SessionCompareMode
    {
        [Description("Whole Session")]
        WholeSession,

        [Description("Single Lap")]
        SingleLap,

        [Description("Fastest Lap")]
        FastestLap,

        [Description("Absolute Session")]
        AbsoluteWholeSession,

        // Names other versions use.
        SingleSession = WholeSession,
        Fastest = FastestLap,
        Specific = SingleLap,
        // The session-data library's mode without a lap comparison: the whole session.
        None = WholeSession,
        Average = 5,
        Automatic = 6,
        Delta = 7,
        Overlay = 8,
        StartGridLaps = 9
    }
}
