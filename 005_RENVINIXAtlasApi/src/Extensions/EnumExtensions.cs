/*
 * Bit-flag tests for several flag enums, plus display text and resource keys built from any enum
 * value.
 */
using System;
using System.ComponentModel;
using System.Linq;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Extensions;

/// <summary>
/// Provides convenience methods for working with ENum and bit flags
/// </summary>
public static class EnumExtensions
{
    /// <summary>
    /// True only when every bit of flag is set in value: with value A|B, flag A is true but flag
    /// A|C is false, and a zero flag always gives true.
    /// </summary>
    public static bool HasBitFlag(this ParameterStateFlags value, ParameterStateFlags flag) 
    {
        return (value & flag) == flag;
    }

    public static bool HasBitFlag(this WorkbookState value, WorkbookState flag) 
    {
        return (value & flag) == flag;
    }

    public static bool HasBitFlag(this DataStatusType value, DataStatusType flag) 
    {
        // Masks ushort numbers instead of enum values; the test itself matches the other
        // overloads.
        return ((ushort)value & (ushort)flag) == (ushort)flag;
    }

    public static bool HasBitFlag(this DataRequestFlags value, DataRequestFlags flag) 
    {
        return (value & flag) == flag;
    }

    public static bool HasBitFlag(this SessionLoadState value, SessionLoadState flag)
    {
        return (value & flag) == flag;
    }

    public static bool HasBitFlag(this EventPriority value, EventPriority flag) 
    {
        return (value & flag) == flag;
    }

    /// <summary>
    /// Gets the Description attribute if available, or calls to String() method otherwise.
    /// </summary>
    public static string GetDescription(this Enum @enum)
    {
        Type type = @enum.GetType();
        string name = @enum.ToString();

        // try to get specific description
        string description = type.GetField(name)?.GetCustomAttributes(typeof(DescriptionAttribute), false)
                                .OfType<DescriptionAttribute>().Select(a => a.Description).FirstOrDefault();
        if (!string.IsNullOrEmpty(description))
        {
            return description;
        }

        return name;
    }


    public static string ToResourceKey(this Enum enumValue, string? optionalPrefix = null)
    {
        // Type name and value are joined by an underscore after the prefix: RecorderState.Idle
        // with prefix Res_ gives Res_RecorderState_Idle, and with no prefix the key starts with
        // the type name.
        return $"{optionalPrefix}{enumValue.GetType().Name}_{enumValue}";
    }
}
