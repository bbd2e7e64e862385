/*
 * Reads and writes objects as UTF-8 JSON on a caller-supplied stream using Json.NET. Each call
 * builds a fresh serializer, and both calls share one binder for type names.
 */
using System.IO;
using System.Text;
using RENVINIX.Atlas.Platform.Interfaces;
using Newtonsoft.Json;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    internal sealed class JsonFormatAdapter : IJsonFormatAdapter
    {
        readonly TypeNameChangeSerializationBinder typeNameChangeSerializationBinder = new TypeNameChangeSerializationBinder();

        public T DeserializeObject<T>(Stream stream)
        {
            var serializer = Newtonsoft.Json.JsonSerializer.Create(new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All,
                SerializationBinder = typeNameChangeSerializationBinder
            });

            // Encoding is fixed to UTF-8 without byte-order-mark detection, and leaveOpen keeps
            // the caller's stream usable after the readers are disposed.
            using (var streamReader = new System.IO.StreamReader(stream, Encoding.UTF8, detectEncodingFromByteOrderMarks: false, bufferSize: 512, leaveOpen: true))
            using (var reader = new JsonTextReader(streamReader))
            {
                var result = serializer.Deserialize<T>(reader);
                return result;
            }
        }

        public void SerializeObject<T>(Stream stream, T obj)
        {
            var serializer = Newtonsoft.Json.JsonSerializer.Create(new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                Formatting = Formatting.None,
                SerializationBinder = typeNameChangeSerializationBinder
            });

            // Disposing both writers flushes the buffered JSON into the stream, which leaveOpen
            // keeps open.
            using (var streamWriter = new StreamWriter(stream, Encoding.UTF8, bufferSize: 512, leaveOpen: true))
            using (var writer = new JsonTextWriter(streamWriter))
            {
                serializer.Serialize(writer, obj);
            }
        }
    }
}
