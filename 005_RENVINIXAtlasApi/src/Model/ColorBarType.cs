namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    /// Tells whether colours blend between segments or jump from one to the next.
    /// </summary>
    public enum ColorBarType
    {
        Continuous,
        Discrete,
        // Names other versions use.
        AbsolutePos = 2,
        Marker = 3
    }
}
