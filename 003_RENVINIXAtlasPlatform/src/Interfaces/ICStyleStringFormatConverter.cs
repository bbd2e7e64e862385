using RENVINIX.Atlas.Platform.Data;

namespace RENVINIX.Atlas.Platform.Interfaces;

/// <summary>
/// Converts C-style (printf) format strings.
/// </summary>
public interface ICStyleStringFormatConverter
{
    bool TryConvert(string format, out IDataValueConversion dataValueConversion);
}
