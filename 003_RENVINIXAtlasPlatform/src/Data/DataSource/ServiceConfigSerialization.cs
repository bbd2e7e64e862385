/*
 * Stores one service connection, a friendly name plus its ServiceConfig, as JSON in a file or a
 * string. All paths wrap the pair in Wrapper and share one set of serializer settings, so files
 * and strings have the same shape. Reads from a file or a string go through
 * ReadDataSourceConfigJson, which turns argument, URI and JSON errors into FileFormatException.
 * The file methods check arguments synchronously and then do the I/O on a thread-pool thread.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using RENVINIX.Atlas.Api.Data.DataSource;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    internal sealed class ServiceConfigSerialization : IDataSourceConfigSerialization<ServiceConfig>
    {
        /// <summary>
        /// UTF-8 without a byte order mark, used for both reading and writing files.
        /// </summary>
        private static readonly UTF8Encoding Encoding = new UTF8Encoding(false);

        /// <summary>
        /// Property names are camel-cased, so a Wrapper appears as an object with "name" and
        /// "service" properties. Uri values go through UriConverter.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings()
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Include,
            Converters = { new UriConverter() },
            Formatting = Formatting.Indented,
        };

        public string FilenameExtension => "svc.json";

        public Task<(string friendlyName, ServiceConfig config)> ReadDataSourceConfigAsync(string file, CancellationToken cancellationToken = default)
        {
            if (file == null) throw new ArgumentNullException(nameof(file));

            return InternalReadDataSourceConfigAsync(file, cancellationToken);
        }

        public Task WriteDataSourceConfigAsync(string file, string friendlyName, ServiceConfig config, CancellationToken cancellationToken = default)
        {
            if (file == null) throw new ArgumentNullException(nameof(file));
            if (friendlyName == null) throw new ArgumentNullException(nameof(friendlyName));
            if (config == null) throw new ArgumentNullException(nameof(config));

            var wrapper = new Wrapper(friendlyName, config);
            return InternalWriteDataSourceConfigAsync(file, wrapper, cancellationToken);
        }

        private async Task<(string Name, ServiceConfig Config)> InternalReadDataSourceConfigAsync(string file, CancellationToken cancellationToken)
        {
            return await Task.Run(() =>
            {
                // FileShare.Read lets other readers open the file at the same time but blocks
                // writers while it is being read.
                using (var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var streamReader = new StreamReader(fileStream, Encoding))
                {
                    return ReadDataSourceConfigJson(streamReader);
                }
            }, cancellationToken);
        }

        private async Task InternalWriteDataSourceConfigAsync(string file, Wrapper wrapper, CancellationToken cancellationToken)
        {
            await Task.Run(() =>
            {
                // FileMode.Create truncates an existing file, and FileShare.None blocks all other
                // access while it is written.
                using (var fileStream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var streamWriter = new StreamWriter(fileStream, Encoding))
                using (var jsonWriter = new JsonTextWriter(streamWriter))
                {
                    Newtonsoft.Json.JsonSerializer.Create(JsonSettings).Serialize(jsonWriter, wrapper);
                }
            }, cancellationToken);
        }

        public static (string Name, ServiceConfig Config) DeserializeDataSourceConfig(string json)
        {
            using (var stringReader = new StringReader(json ?? throw new ArgumentNullException(nameof(json))))
            {
                return ReadDataSourceConfigJson(stringReader);
            }
        }

        public static string SerializeDataSourceConfig(string friendlyName, ServiceConfig config)
        {
            var wrapper = new Wrapper(friendlyName ?? throw new ArgumentNullException(nameof(friendlyName)), config ?? throw new ArgumentNullException(nameof(config)));
            return JsonConvert.SerializeObject(wrapper, JsonSettings);
        }

        /// <summary>
        /// ArgumentNullException must be caught before ArgumentException, because it derives from
        /// it. Otherwise the missing-property message would never be produced.
        /// </summary>
        private static (string Name, ServiceConfig Config) ReadDataSourceConfigJson(TextReader textReader)
        {
            try
            {
                using (var jsonTextReader = new JsonTextReader(textReader))
                {
                    var wrapper = Newtonsoft.Json.JsonSerializer.Create(JsonSettings).Deserialize<Wrapper>(jsonTextReader);
                    // Deserialize returns null rather than throwing when the JSON is the literal
                    // null.
                    if (wrapper == null) throw new FileFormatException("Service Connection is not correctly formatted");
                    return (wrapper.Name, wrapper.Service);
                }
            }
            catch (ArgumentNullException ex)
            {
                // Thrown, for example, by Wrapper's constructor when "name" or "service" is absent
                // or null; ParamName then names the property.
                throw new FileFormatException("Service Connection is not correctly formatted (missing property '" + ex.ParamName + "')", ex);
            }
            catch (ArgumentException ex)
            {
                throw new FileFormatException("Service Connection is not correctly formatted (invalid property '" + ex.ParamName + "')", ex);
            }
            catch (UriFormatException ex)
            {
                // Comes from UriConverter when a URI string is not absolute.
                throw new FileFormatException("Service Connection contains a malformed URI", ex);
            }
            catch (JsonException ex)
            {
                throw new FileFormatException("Service Connection is not valid JSON", ex);
            }
        }

        /// <summary>
        /// Has no setters, so the serializer fills it through the constructor, matching the "name"
        /// and "service" JSON properties to the parameter names.
        /// </summary>
        private sealed class Wrapper
        {
            public Wrapper(string name, ServiceConfig service)
            {
                Name = name ?? throw new ArgumentNullException(nameof(name));
                Service = service ?? throw new ArgumentNullException(nameof(service));
            }

            public string Name { get; }

            public ServiceConfig Service { get; }
        }

        private sealed class UriConverter : JsonConverter<Uri?>
        {
            public override void WriteJson(JsonWriter writer, Uri? value, Newtonsoft.Json.JsonSerializer serializer)
            {
                writer.WriteValue(value.ToString());
            }

            public override Uri? ReadJson(JsonReader reader, Type objectType, Uri? existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer)
            {
                var str = (string?)reader.Value;
                if (str == null) return null;
                return new Uri(str, UriKind.Absolute);
            }
        }
    }
}
