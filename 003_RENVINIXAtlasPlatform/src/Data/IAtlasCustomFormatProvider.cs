using System;

namespace RENVINIX.Atlas.Platform.Data
{
    /// <summary>
    /// Format provider for data values: routes binary, hex, IP address, octal and life-code formats
    /// to their formatters and formats everything else in the standard way.
    /// </summary>
    internal interface IAtlasCustomFormatProvider : ICustomFormatter, IFormatProvider
    {
    }
}
