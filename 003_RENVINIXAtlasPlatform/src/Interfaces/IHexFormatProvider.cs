using System;

namespace RENVINIX.Atlas.Platform.Interfaces
{
    /// <summary>
    /// Formats numeric values as hexadecimal strings; the atlas custom format provider picks it by the
    /// first character of the format.
    /// </summary>
    internal interface IHexFormatProvider : ICustomFormatter, IFormatProvider
    {
    }
}
