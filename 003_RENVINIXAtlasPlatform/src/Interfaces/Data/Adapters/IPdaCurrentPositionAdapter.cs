namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Adapter to the ParameterDataAccess CurrentPosition class.
    /// </summary>
    interface IPdaCurrentPositionAdapter
    {
        /// <summary>
        /// Check HasValue first; the two values have no meaning when it is false.
        /// </summary>
        bool HasValue { get; }
        /// <summary>
        /// The same position given as a double or as a long.
        /// </summary>
        double DoubleValue { get; }
        long LongValue { get; }
    }
}
