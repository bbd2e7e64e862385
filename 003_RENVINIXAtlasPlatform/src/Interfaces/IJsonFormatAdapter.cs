namespace RENVINIX.Atlas.Platform.Interfaces;

/// <summary>
/// The JSON format adapter, resolved on its own as the file serializer's default.
/// </summary>
public interface IJsonFormatAdapter : IFormatAdapter
{
}
