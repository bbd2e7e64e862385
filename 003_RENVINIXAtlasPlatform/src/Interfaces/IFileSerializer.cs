/*
 * Serializes and deserializes objects at file paths through format adapters it also creates, with
 * compression on unless turned off.
 */
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform.Interfaces;

public interface IFileSerializer : IFactory<IFormatAdapter>
{
    void RegisterDefaultFormatAdapter(Func<IFormatAdapter> creationFunc);
    void Serialize<T>(string filePath, T instance, bool compress = true);
    T Deserialize<T>(string filePath);
}
