/*
 * Tries to turn a format string into a data value conversion.
 */
using RENVINIX.Atlas.Platform.Data;

namespace RENVINIX.Atlas.Platform.Interfaces;

public interface IFormatStringConverter
{
    bool TryConvert(string format, out IDataValueConversion dataValueConversion);
}
