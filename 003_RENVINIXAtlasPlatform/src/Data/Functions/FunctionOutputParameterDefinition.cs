/*
 * Wraps a SqlRace output parameter definition behind the Atlas API interface. Both constructors
 * ensure Internal is never null: they create a blank SqlRace definition when none is given. Every
 * property then reads or writes that object directly. FunctionDefinition's add methods accept
 * output definitions only when they are this wrapper, so outputs meant for a function must be
 * built through this type.
 */
using MESL.SqlRace.Domain.Functions;
using FunctionOutputParameterDefinitionDto = RENVINIX.Atlas.Api.Data.Functions.IFunctionOutputParameterDefinition;

namespace RENVINIX.Atlas.Platform.Data.Functions;

internal sealed class FunctionOutputParameterDefinition : FunctionOutputParameterDefinitionDto, ISqlRaceWrapper<MESL.SqlRace.Domain.Functions.FunctionOutputParameterDefinition>
{
    public FunctionOutputParameterDefinition() : base()
    {
        Internal = new MESL.SqlRace.Domain.Functions.FunctionOutputParameterDefinition();
    }

    public FunctionOutputParameterDefinition(MESL.SqlRace.Domain.Functions.FunctionOutputParameterDefinition parameterDefinition) : base()
    {
        // A null argument is replaced by a new default definition. The wrapper therefore never
        // holds null, and property access never meets a null Internal.
        Internal = parameterDefinition ?? new MESL.SqlRace.Domain.Functions.FunctionOutputParameterDefinition();
    }


    public string ApplicationName
    {
        get => Internal.ApplicationName;
        set => Internal.ApplicationName = value;
    }

    public short BitShift
    {
        get => Internal.BitShift;
        set => Internal.BitShift = value;
    }

    /// <summary>
    /// The value is converted between the API and SqlRace byte order enums with ToDto in both
    /// directions.
    /// </summary>
    public RENVINIX.Atlas.Api.Data.Functions.ByteOrderType ByteOrder
    {
        get => Internal.ByteOrder.ToDto();
        set => Internal.ByteOrder = value.ToDto();
    }

    public string ConversionFunctionName
    {
        get => Internal.ConversionFunctionName;
        set => Internal.ConversionFunctionName = value;
    }

    /// <summary>
    /// The masks and BitShift are stored on the SqlRace object as given. This wrapper applies no
    /// range or consistency checks.
    /// </summary>
    public uint DataBitMask
    {
        get => Internal.DataBitMask;
        set => Internal.DataBitMask = value;
    }

    public string Description
    {
        get => Internal.Description;
        set => Internal.Description = value;
    }

    public uint ErrorBitMask
    {
        get => Internal.ErrorBitMask;
        set => Internal.ErrorBitMask = value;
    }

    public string Format
    {
        get => Internal.Format;
        set => Internal.Format = value;
    }

    public string FormatOverride
    {
        get => Internal.FormatOverride;
        set => Internal.FormatOverride = value;
    }

    /// <summary>
    /// Identifier and InstanceIdentifier have no setter here, so their values come only from the
    /// wrapped definition.
    /// </summary>
    public string Identifier => Internal.Identifier;

    public System.Guid InstanceIdentifier => Internal.InstanceIdentifier;

    public MESL.SqlRace.Domain.Functions.FunctionOutputParameterDefinition Internal { get; }

    /// <summary>
    /// MinimumValue and MaximumValue are strings, while the warning limits are doubles. Each is
    /// passed through with the type the SqlRace definition uses.
    /// </summary>
    public string MaximumValue
    {
        get => Internal.MaximumValue;
        set => Internal.MaximumValue = value;
    }

    public string MinimumValue
    {
        get => Internal.MinimumValue;
        set => Internal.MinimumValue = value;
    }

    public string Name
    {
        get => Internal.Name;
        set => Internal.Name = value;
    }

    public double OffsetValue
    {
        get => Internal.OffsetValue;
        set => Internal.OffsetValue = value;
    }

    public bool ShowInBrowser
    {
        get => Internal.ShowInBrowser;
        set => Internal.ShowInBrowser = value;
    }

    public string Units
    {
        get => Internal.Units;
        set => Internal.Units = value;
    }

    public double WarningMaximumValue
    {
        get => Internal.WarningMaximumValue;
        set => Internal.WarningMaximumValue = value;
    }

    public double WarningMinimumValue
    {
        get => Internal.WarningMinimumValue;
        set => Internal.WarningMinimumValue = value;
    }
}
