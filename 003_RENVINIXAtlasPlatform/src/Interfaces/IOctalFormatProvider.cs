using System;

namespace RENVINIX.Atlas.Platform.Interfaces
{
    /// <summary>
    /// Formats numeric values as octal strings; the atlas custom format provider picks it by the
    /// first character of the format.
    /// </summary>
    internal interface IOctalFormatProvider : ICustomFormatter, IFormatProvider
    {
    }
}
