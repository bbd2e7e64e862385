/*
 * Serializes and deserializes objects of any type to and from a stream.
 */
using System.IO;

namespace RENVINIX.Atlas.Platform.Interfaces;

public interface IFormatAdapter
{
    void SerializeObject<T>(Stream stream, T obj);
    T DeserializeObject<T>(Stream stream);
}
