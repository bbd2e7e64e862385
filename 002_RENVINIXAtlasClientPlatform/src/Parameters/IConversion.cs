namespace RENVINIX.Atlas.Client.Platform.Parameters
{
    /// <summary>
    /// Conversion information for a parameter
    /// </summary>
    public interface IConversion
    {
        /// <summary>
        /// Format string for the parameter
        /// </summary>
        string FormatString { get; }

        /// <summary>
        /// Gets or sets whether the conversion is a text conversion
        /// </summary>
        bool IsTextConversion { get; set; }

        /// <summary>
        /// Name of the conversion
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Units of the conversion
        /// </summary>
        string Units { get; }
    }
}
