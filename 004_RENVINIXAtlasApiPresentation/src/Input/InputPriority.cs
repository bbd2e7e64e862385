namespace RENVINIX.Atlas.Api.Presentation.Input
{
    /// <summary>
    /// Defines the stacking order for command handling.
    /// </summary>
    public enum InputPriority
    {
        /// <summary>
        /// Values are in order of rising priority, from Fallback at the bottom to Highest at the
        /// top.
        /// </summary>
        Fallback,
        Low,
        Normal,
        Medium = Normal,
        High,
        Highest
    }
}
