using RENVINIX.Atlas.Api.Data.Parameters;
using MESL.SqlRace.Domain;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Adapter to the SqlRace Parameter which represents a parameter found in a session.
    /// </summary>
    interface IParameterAdapter
    {
        /// <summary>
        /// Raised when the availability of this parameter changes.
        /// </summary>
        event EventHandler<IsAvailableChangedEventArgs> AvailabilityChanged;

        /// <summary>
        /// Raised when we change the underlying data source - normally in the test mode driver, but also in the incredibly unlikely circumstance a custom function for the same parameter name becomes available.
        /// </summary>
        event EventHandler UnderlyingDataSourceChanged;

        /// <summary>
        /// The application within which this parameter belongs.
        /// </summary>
        string ApplicationName { get; }

        /// <summary>
        /// Whether data is available for this parameter.
        /// </summary>
        bool Available { get; }

        /// <summary>
        /// Integer by which the type of this parameter will be transformed in the direction specified by bit shift direction.
        /// </summary>
        short BitShift { get; }

        /// <summary>
        /// Direction of the bit shift when converting from original form to desired form.
        /// https://en.wikipedia.org/wiki/Bit_shift
        /// </summary>
        string BitShiftDirection { get; }

        /// <summary>
        /// Endianness of the bit order of this parameter.
        /// Byte Order is used to reassemble the data value if it is to be read as a continous series of bits. 
        /// In general all bytes in a stream are always in the same order (ascending or descending) for that stream.
        /// https://en.wikipedia.org/wiki/Endianness
        /// </summary>
        string ByteOrder { get; }

        /// <summary>
        /// Whether this parameter can be recalculated when the conversions applying to it change.
        /// Parameters which do not have conversions (i.e. their source data defines the units of the parameter automatically e.g. TMP, GFO), or those acquired from a server or SIM file will not be recalculatable.
        /// </summary>
        bool CanRecalculate { get; }

        /// <summary>
        /// The name of the algorithm (implemented in Native Code) used to convert the (binary) data representation of this parameter to its decimal counterpart.
        /// </summary>
        string ConversionFunctionName { get; }

        /// <summary>
        /// Binary mask which must be applied to all values for this parameter in order to get the data.
        /// </summary>
        uint DataBitMask { get; }

        /// <summary>
        /// Identifier of the source of this parameter data.
        /// </summary>
        string DataSource { get; }

        /// <summary>
        /// The expected data type of this parameter e.g Int32 or Single
        /// </summary>
        string DataType { get; }

        /// <summary>
        /// Descriptive text for this parameter.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Binary mask which must be applied to all values for this parameter in order to determine whether the data at a particular timestamp is valid
        /// </summary>
        uint ErrorBitMask { get; }

        /// <summary>
        /// If the parameter is a legacy FDL function, this property holds the pieces of the function code so it can be recalculated when the parameter's conversions or inputs change.
        /// </summary>
        string FdlFunctionCode { get; }

        /// <summary>
        /// Current input selection (output when returned from the conversion plugin modified repository) for the format of this parameter adapter.
        /// </summary>
        string FormatOverride { get; }

        /// <summary>
        /// Groups associated with this parameter.
        /// </summary>
        IReadOnlyList<string> GroupIdentifiers { get; }

        /// <summary>
        /// Name of the group this parameter belongs to.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Instance identifier for this parameter.
        /// </summary>
        Guid InstanceIdentifier { get; }

        /// <summary>
        /// Milliseconds between samples of this parameter in its original form.
        /// </summary>
        long Interval { get; }

        /// <summary>
        /// Whether this parameter represents an FDL function.
        /// </summary>
        bool IsFdlFunction { get; }

        /// <summary>
        /// Whether this parameter is a Function (an OCS parameter whose data is derived by running Boolean, math or mapping operations).
        /// </summary>
        bool IsFunction { get; }

        /// <summary>
        /// Whether this parameter is a slow row parameter.
        /// </summary>
        bool IsSlowRow { get; }

        /// <summary>
        /// Whether this parameter is virtual.
        /// </summary>
        bool IsVirtual { get; }

        /// <summary>
        /// Maximum value of this parameter.
        /// </summary>
        double MaximumValue { get; }
        /// <summary>
        /// Bounds of the sample rate of this parameter, kept apart from the value bounds above and
        /// below.
        /// </summary>
        double MaximumFrequency { get; }

        /// <summary>
        /// Minumum value of this parameter.
        /// </summary>
        double MinimumValue { get; }
        /// <summary>
        /// Lower bound of the sample rate, paired with MaximumFrequency.
        /// </summary>
        double MinimumFrequency { get; }

        /// <summary>
        /// Name of this parameter.
        /// NOTE: When the parameter represents an OCS channel, the name will be prefixed by the group name it belongs to (by this repository).
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Identifier of this parameter with application identifier removed.
        /// </summary>
        string ShortIdentifier { get; }

        /// <summary>
        /// Whether this parameter is listed in the parameter browser.
        /// </summary>
        bool ShowInBrowser { get; }

        /// <summary>
        /// Current value (units or the value at a particular timestamp).
        /// </summary>
        string Units { get; }

        /// <summary>
        /// Value above which the current data (maximum value) is in warning state.
        /// </summary>
        double WarningMaximumValue { get; }

        /// <summary>
        /// Value below which the current data (minimum value) is in warning state.
        /// </summary>
        double WarningMinimumValue { get; }

        /// <summary>
        /// Recalculate the parameter (if the parameter can be recalculated i.e. is of Calculated Parameter).
        /// Additional conversions or inputs may be applied here to recalculate the paramter.
        /// </summary>
        void Recalculate();

        /// <summary>
        /// Reloads this parameter's application groups.
        /// </summary>
        void RefreshApplicationGroups();

        /// <summary>
        /// Reloads the channels behind this parameter.
        /// </summary>
        void RefreshChannels();
    }
}
