namespace RENVINIX.Atlas.Api.Data.Functions
{
    /// <summary>
    /// Scope of a constant: global or per session.
    /// </summary>
    public enum ConstantType
    {
        Global,
        Session,
        // Names other versions use.
        Calculated = 2,
        UserDefined = 3
    }

    /// <summary>
    /// Type that the constant's string value holds.
    /// </summary>
    public enum ConstantValueType
    {
        Number,
        String,
        // Names other versions use.
        Complex = 2,
        Scalar = 3
    }
}
