namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Responsible for keeping details of current conversion which is affecting parameters in a session. Adapter over corresponding SqlRace ConversionHierarchyItem.
    /// </summary>
    public interface IConversionAdapter
    {
        /// <summary>
        /// Conversion Hierarchy item name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Conversion Hierarchy item default value
        /// </summary>
        string DefaultValue { get; }

        /// <summary>
        /// If true StringValues is used, If false Values array is used.
        /// </summary>
        bool IsTextConversion { get; }

        /// <summary>
        /// Text values of conversions. Used with IsTextConversion = true.
        /// </summary>
        string[] StringValues { get; }

        /// <summary>
        /// Units (X, mS, RPM, etc)
        /// </summary>
        string Units { get; }

        /// <summary>
        /// Format String for displaying the vaule (#0.0,@"HH\:mm\:ss\.ff", etc)
        /// </summary>
        string FormatString { get; }

        /// <summary>
        /// Double conversion values
        /// </summary>
        double[] Values { get; }
    }
}
