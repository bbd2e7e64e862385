namespace RENVINIX.Atlas.Api.Data.Functions
{
    /// <summary>
    /// Scope of a constant: global or per session.
    /// </summary>
    public enum ConstantType
    {
        Global,
        Session
    }

    /// <summary>
    /// Type that the constant's string value holds.
    /// </summary>
    public enum ConstantValueType
    {
        Number,
        String
    }
}
