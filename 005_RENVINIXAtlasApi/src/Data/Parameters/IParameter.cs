/*
 * Describes one parameter: its raw encoding (bit shift and direction, byte order, data and error
 * bit masks, data type), its value limits and frequency range, its conversion and display details,
 * and IsFunction, IsFdlFunction, IsVirtual and IsSlowRow flags. CompositeSessionKey,
 * SessionIdentifier, FormatString and Units are settable, so a holder can change the session link
 * and display text after creation. Recalculate sits beside a CanRecalculate flag, and two events
 * report availability and data source changes.
 */
using SELNEVO.Core;
using System;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    public interface IParameter : IParameterIdentity, IDisposable
    {
        short BitShift { get; }

        string BitShiftDirection { get; }

        string ByteOrder { get; }

        bool CanRecalculate { get; }

        CompositeSessionKey CompositeSessionKey { get; set; }

        IConversion Conversion { get; }

        string DataBitMask { get; }

        string DataSource { get; }

        string DataType { get; }

        string Description { get; }

        int DisplayIndex { get; }

        string ErrorBitMask { get; }

        string FdlFunctionCode { get; }

        string FormatString { get; set; }

        Guid InstanceIdentifier { get; }

        long Interval { get; }

        bool IsAvailable { get; }

        bool IsFdlFunction { get; }

        bool IsFunction { get; }

        bool IsSlowRow { get; }

        bool IsVirtual { get; }

        double Maximum { get; }

        double MaximumFrequency { get; }

        double Minimum { get; }

        double MinimumFrequency { get; }

        string Name { get; }

        ParameterStateFlags ParameterStateFlags { get; }

        string SessionIdentifier { get; set; }

        string ShortIdentifier { get; }

        bool ShowInBrowser { get; }

         [SuppressMessage("Naming", "CA1720:Identifiers should not contain type names", Justification = "Needs to map to Units concept")]
        string Units { get; set; }

        event EventHandler<IsAvailableChangedEventArgs> IsAvailableChanged;

        event EventHandler UnderlyingDataSourceChanged;

        void Recalculate();
    }
}
