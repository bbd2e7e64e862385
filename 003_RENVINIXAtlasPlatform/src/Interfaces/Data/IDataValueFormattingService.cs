/*
 * Formats a raw value as a string, using a native conversion and a data value conversion, and
 * returns a bool for success.
 */
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Platform.Data;

namespace RENVINIX.Atlas.Platform.Interfaces.Data;

internal interface IDataValueFormattingService
{
    bool TryFormat(
        IConversion nativeConversion,
        IDataValueConversion dataValueConversion,
        object unformattedDataValue,
        out string formattedDataValue);
}
