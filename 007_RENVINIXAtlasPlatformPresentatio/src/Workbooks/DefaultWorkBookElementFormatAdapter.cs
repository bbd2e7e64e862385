/*
 * Workbook element serializer that delegates to the JSON format adapter. Deserialization first
 * makes the input seekable by copying a non-seekable stream into a memory stream rewound to the
 * start. It then returns the parsed object, or the type's default when the adapter yields null.
 * Serialization passes straight through.
 */
using System.IO;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.WorkBooks;

public class DefaultWorkBookElementFormatAdapter : IFormatAdapter
{
    private readonly IJsonFormatAdapter jsonFormatAdapter;
    private readonly ILogger logger;

    public DefaultWorkBookElementFormatAdapter(
        ILogger logger,
        IJsonFormatAdapter jsonFormatAdapter)
    {
        this.jsonFormatAdapter = jsonFormatAdapter;
        this.logger = logger;
    }

    public T DeserializeObject<T>(Stream stream)
    {
        using (Stream seekableStream = EnsureSeekableStream(stream))
        {
            try
            {
                T obj = this.jsonFormatAdapter.DeserializeObject<T>(seekableStream);
                if (obj != null)
                {
                    return obj;
                }
            }
            catch
            {
                this.logger.Error("Workbook Deserialization Error: Workbook object invalid format");
                throw;
            }

            return default;
        }
    }

    private Stream EnsureSeekableStream(Stream stream)
    {
        if (stream.CanSeek)
        {
            return stream;
        }

        MemoryStream memoryStream = new MemoryStream();
        stream.CopyTo(memoryStream);
        memoryStream.Position = 0;
        return memoryStream;
    }

    public void SerializeObject<T>(Stream stream, T obj)
    {
        this.jsonFormatAdapter.SerializeObject(stream, obj);
    }
}
