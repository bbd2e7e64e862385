namespace RENVINIX.Atlas.Api.Data
{
    /// <summary>
    /// A value and the units it is given in.
    /// </summary>
    public interface IQuantifiedValue
    {
        string Units { get; }

        double Value { get; }
    }
}
