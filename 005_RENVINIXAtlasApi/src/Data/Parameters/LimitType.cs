namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// Which side of the corner frequency a filter passes.
    /// </summary>
    public enum LimitType
    {
        None = 0,
        Low = 1,
        High = 2
    }
}
