namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// Whether a parameter takes its default colour or the colour given with the mode.
    /// </summary>
    public enum ColorMode
    {
        Default,
        Custom
    }
}
