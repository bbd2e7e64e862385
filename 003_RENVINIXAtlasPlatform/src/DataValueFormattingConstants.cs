namespace RENVINIX.Atlas.Platform;

internal static class DataValueFormattingConstants
{
    /// <summary>
    /// Composite format placeholder that inserts the value with default formatting, e.g.
    /// string.Format("{0}", 42) gives "42".
    /// </summary>
    public const string FormatItemWithNoSpecificFormatString = "{0}";

    /// <summary>
    /// Return invalid numbers in this format.
    /// </summary>
    public const string NotANumberIndicator = "NaN";
}
