namespace RENVINIX.Atlas.Client.Platform.Parameters
{
    /// <summary>
    /// A representation of a parameter
    /// </summary>
    public interface ISessionParameter
    {
        /// <summary>
        /// Gets the bit shift value for the parameter
        /// </summary>
        short BitShift { get; }

        /// <summary>
        /// Gets the bit shift direction
        /// </summary>
        string BitShiftDirection { get; }

        /// <summary>
        /// Gets the byte order of the parameter
        /// </summary>
        string ByteOrder { get; }

        /// <summary>
        /// Gets the data bit mask of the parameter
        /// </summary>
        string DataBitMask { get; }

        /// <summary>
        /// gets the data source of the parameter
        /// </summary>
        string DataSource { get; }

        /// <summary>
        /// Gets the data type of the parameter
        /// </summary>
        string DataType { get; }

        /// <summary>
        /// Gets the description of the parameter
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the error bit mask of the parameter
        /// </summary>
        string ErrorBitMask { get; }

        /// <summary>
        /// Gets the FDL function code of the parameter
        /// </summary>
        string FdlFunctionCode { get; }

        /// <summary>
        /// Gets the format string of the parameter
        /// </summary>
        string FormatString { get; }

        /// <summary>
        /// Gets the identifier of the paarameter
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Gets the interval of the parameter
        /// </summary>
        long Interval { get; }

        /// <summary>
        /// Gets whether the parameter is available
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// Gets whether the parameter is an FDL function
        /// </summary>
        bool IsFdlFunction { get; }

        /// <summary>
        /// Gets whether the parameter is a function
        /// </summary>
        bool IsFunction { get; }

        /// <summary>
        /// Gets whether the parameter is a slow row
        /// </summary>
        bool IsSlowRow { get; }

        /// <summary>
        /// Gets whether the parameter is virtual
        /// </summary>
        bool IsVirtual { get; }

        /// <summary>
        /// Gets the maximum value of the parameter
        /// </summary>
        double Maximum { get; }

        /// <summary>
        /// Gets the minimum value of the parameter
        /// </summary>
        double Minimum { get; }

        /// <summary>
        /// Gets the state flags
        /// </summary>
        ParameterStateFlags ParameterStateFlags { get; }

        /// <summary>
        /// Gets the units of the parameter
        /// </summary>
        string Units { get; }
    }
}
