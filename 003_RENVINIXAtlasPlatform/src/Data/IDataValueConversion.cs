/*
 * Pairs a format string with a value transform for one data value conversion.
 */
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Platform.Data;

public interface IDataValueConversion
{
    string Format { get; }
    IDataValueTransform Transform { get; }
}
