using System;

namespace RENVINIX.Atlas.Platform.Interfaces
{
    /// <summary>
    /// Formats numeric values as binary strings; the atlas custom format provider picks it by the
    /// first character of the format.
    /// </summary>
    internal interface IBinaryFormatProvider : ICustomFormatter, IFormatProvider
    {
    }
}
