/*
 * Describes a parameter's static definition: data type and layout, bit masks and shift, range
 * limits, units, formatting and state flags. The implementation in this document reads each value
 * from a data API parameter.
 */
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Client.Platform.Parameters
{
    public interface IParameterInfo
    {
        short BitShift { get; }

        string BitShiftDirection { get; }

        string ByteOrder { get; }

        string DataBitMask { get; }

        string DataSource { get; }

        string DataType { get; }

        string Description { get; }

        string ErrorBitMask { get; }

        string FdlFunctionCode { get; }

        string FormatString { get; }

        /// <summary>
        /// The implementation returns the underlying parameter's short identifier here.
        /// </summary>
        string Identifier { get; }

        long Interval { get; }

        bool IsAvailable { get; }

        bool IsFdlFunction { get; }

        bool IsFunction { get; }

        bool IsSlowRow { get; }

        bool IsVirtual { get; }

        double Maximum { get; }

        double Minimum { get; }

        ParameterStateFlags ParameterStateFlags { get; }

        string Units { get; }
    }
}
