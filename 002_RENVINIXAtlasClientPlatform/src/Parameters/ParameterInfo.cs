/*
 * Adapts a data API parameter to IParameterInfo by forwarding each property to it on every read;
 * no values are copied, so the info follows the wrapped parameter's current state.
 */
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Client.Platform.Parameters
{
    internal class ParameterInfo : IParameterInfo
    {
        /// <summary>
        /// Fully qualified because this namespace also declares its own IParameter, which the bare
        /// name would resolve to.
        /// </summary>
        private readonly RENVINIX.Atlas.Api.Data.Parameters.IParameter parameter;

        public ParameterInfo(RENVINIX.Atlas.Api.Data.Parameters.IParameter parameter)
        {
            this.parameter = parameter;
        }

        public short BitShift => parameter.BitShift;

        public string BitShiftDirection => parameter.BitShiftDirection;

        public string ByteOrder => parameter.ByteOrder;

        public string DataBitMask => parameter.DataBitMask;

        public string DataSource => parameter.DataSource;

        public string DataType => parameter.DataType;

        public string Description => parameter.Description;

        /// <summary>
        /// DisplayIndex and Name are not part of IParameterInfo, so callers reach them only through
        /// this concrete type.
        /// </summary>
        public int DisplayIndex => parameter.DisplayIndex;

        public string ErrorBitMask => parameter.ErrorBitMask;

        public string FdlFunctionCode => parameter.FdlFunctionCode;

        public string FormatString => parameter.FormatString;

        /// <summary>
        /// Maps to ShortIdentifier, not to a property named Identifier.
        /// </summary>
        public string Identifier => this.parameter.ShortIdentifier;

        public long Interval => parameter.Interval;

        public bool IsAvailable => this.parameter.IsAvailable;

        public bool IsFdlFunction => this.parameter.IsFdlFunction;

        public bool IsFunction => this.parameter.IsFunction;

        public bool IsSlowRow => this.parameter.IsSlowRow;

        public bool IsVirtual => this.parameter.IsVirtual;

        public double Maximum => this.parameter.Maximum;

        public double Minimum => this.parameter.Minimum;

        public string Name => this.parameter.Name;

        /// <summary>
        /// Converted with ToClientApi on each read rather than returned as the underlying flags.
        /// </summary>
        public ParameterStateFlags ParameterStateFlags => this.parameter.ParameterStateFlags.ToClientApi();

        public string Units => this.parameter.Units;
    }
}
