/*
 * Reads and writes objects to files through pluggable format adapters, compressing with gzip on
 * write by default and detecting compression on read. Adapters are registered under keys in an
 * injected factory. GetFormatAdapter picks one by file extension, then by the target type's
 * assembly-qualified name, then by a per-instance default key. Failures are logged and rethrown as
 * workbook serialisation exceptions.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    internal sealed class FileSerializer : IFileSerializer
    {
        private readonly string defaultFormatAdapterKey;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly IFactory<IFormatAdapter> formatAdapterFactory;
        private readonly ILogger logger;

        public FileSerializer(
            ILogger logger,
            IFactory<IFormatAdapter> formatAdapterFactory,
            IFileSystemProvider fileSystemProvider)
        {
            this.logger = logger;
            this.formatAdapterFactory = formatAdapterFactory;
            this.fileSystemProvider = fileSystemProvider;

            // A fresh GUID makes the default key unique to each serializer, so it cannot clash
            // with an extension or type name that a caller registers.
            defaultFormatAdapterKey = "DEFAULT_FORMATADAPTER_" + Guid.NewGuid().ToString("N");
        }

        public IFormatAdapter GetInstance(string key)
        {
            return formatAdapterFactory.GetInstance(key);
        }

        public void Register(string key, Func<IFormatAdapter> creationFunc)
        {
            formatAdapterFactory.Register(key, creationFunc);
        }

        public bool TryGetInstance(string key, out IFormatAdapter instance)
        {
            return formatAdapterFactory.TryGetInstance(key, out instance);
        }

        public T Deserialize<T>(string filePath)
        {
            try
            {
                // A missing file, like any other failure below, ends up wrapped in
                // AtlasWorkbookDeserialisationException by the catch.
                if (!fileSystemProvider.FileExists(filePath))
                {
                    throw new FileNotFoundException("File not found: " + filePath);
                }

                var formatAdapter = GetFormatAdapter<T>(filePath);

                using (IFileStreamAdapter fileStream = OpenFileToRead(filePath))
                {
                    // Compression is detected from the file's content, not its extension, so
                    // Serialize output can be read back whether or not it was compressed.
                    if (IsGZipStream(fileStream.Stream))
                    {
                        using (var gzipStream = new GZipStream(fileStream.Stream, CompressionMode.Decompress))
                        {
                            return formatAdapter.DeserializeObject<T>(gzipStream);
                        }
                    }

                    return formatAdapter.DeserializeObject<T>(fileStream.Stream);
                }
            }
            catch (Exception exception)
            {
                logger.Error(PlatformResources.WorkbookDeserializationErrorText, exception);
                throw new AtlasWorkbookDeserialisationException(PlatformResources.WorkbookDeserializationErrorText, exception);
            }
        }

        public void RegisterDefaultFormatAdapter(Func<IFormatAdapter> creationFunc)
        {
            Register(defaultFormatAdapterKey, creationFunc);
        }

        public void Serialize<T>(string filePath, T instance, bool compress = true)
        {
            try
            {
                // The adapter is resolved before CreateFile is called, so an unsupported format
                // throws before the target file is opened for writing.
                var formatAdapter = GetFormatAdapter<T>(filePath);

                using (IFileStreamAdapter fileStream = fileSystemProvider.CreateFile(filePath))
                {
                    if (!compress)
                    {
                        formatAdapter.SerializeObject(fileStream.Stream, instance);
                    }
                    else
                    {
                        // The gzip stream is disposed before the file stream, which writes its
                        // final compressed block into the file before the file closes.
                        using (var gzipStream = new GZipStream(fileStream.Stream, CompressionMode.Compress))
                        {
                            formatAdapter.SerializeObject(gzipStream, instance);
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Access-denied errors pass through unwrapped so that callers can tell them apart
                // from format or I/O failures.
                throw;
            }
            catch (Exception exception)
            {
                logger.Error(PlatformResources.WorkbookSerializationErrorText, exception);
                throw new AtlasWorkbookSerialisationException(PlatformResources.WorkbookSerializationErrorText, exception);
            }
        }

        private IFormatAdapter GetFormatAdapter<T>(string filePath)
        {
            // The key is the text after the last dot, so "book.v2.atlas" gives "atlas"; a path
            // with no dot uses the whole path as the key.
            var fileExtension = filePath.Split('.').Last();

            if (TryGetInstance(fileExtension, out IFormatAdapter formatAdapter))
            {
                return formatAdapter;
            }

            if (TryGetInstance(typeof(T).AssemblyQualifiedName, out formatAdapter))
            {
                return formatAdapter;
            }

            if (TryGetInstance(defaultFormatAdapterKey, out formatAdapter))
            {
                return formatAdapter;
            }

            // This is thrown when none of the three keys is registered; public callers see it
            // wrapped by Deserialize or Serialize.
            throw new Exception(PlatformResources.InvalidFileFormat);
        }

        /// <summary>
        ///     Compares the first 2 bytes to the gzip format bytes, 0x1F8B
        /// </summary>
        private static bool IsGZipStream(Stream input)
        {
            var headerBytes = new byte[2];
            // A file shorter than two bytes leaves zeros in the buffer and is treated as
            // uncompressed. Rewinding needs a seekable stream so that the adapter or gzip reader
            // starts at the first byte.
            input.Read(headerBytes, 0, 2);
            input.Position = 0;

            return headerBytes[0] == 0x1F && headerBytes[1] == 0x8B;
        }

        private IFileStreamAdapter OpenFileToRead(string filePath)
        {
            return fileSystemProvider.OpenFile(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}
