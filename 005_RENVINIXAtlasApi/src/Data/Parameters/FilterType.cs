namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// The post-processing filter applied to a parameter; the values line up with
    /// <see cref="LimitType"/>.
    /// </summary>
    public enum FilterType
    {
        None = 0,
        LowPass = 1,
        HighPass = 2
    }
}
