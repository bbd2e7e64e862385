namespace RENVINIX.Atlas.Platform.Interfaces;

/// <summary>
/// The format string converter for C-style (printf) format strings.
/// </summary>
public interface ICStyleStringFormatConverter : IFormatStringConverter
{
}
