namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    /// <summary>
    /// Display parameter state
    /// </summary>
    internal enum DisplayParameterState
    {
        /// <summary>
        /// Added
        /// </summary>
        Added = 0,

        /// <summary>
        /// Parameter is pending
        /// </summary>
        Pending = 1,

        /// <summary>
        /// Parameter failed
        /// </summary>
        Failed = 2,
    }
}
