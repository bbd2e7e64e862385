/*
 * Reads and writes workbook objects with BinaryFormatter. Output is always GZip-compressed, while
 * input may be compressed or plain, which is decided by checking the first two bytes. Every
 * formatter is given a TypeNameChangeDeserializationBinder. Before writing, an IMakeSerialisable
 * registered for the exact element type prepares the element. Reads and writes are timed through
 * the metrics service, and failures are logged and rethrown as workbook serialisation exceptions
 * that carry the original as the inner exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    internal sealed class BinaryFormatterAdapter : IBinaryFormatterAdapter
    {
        private readonly IAtlasMetrics atlasMetrics;
        private readonly BinaryFormatter binaryFormatter;
        private readonly ILogger logger;
        private readonly IEnumerable<IMakeSerialisable> serialisationMakers;

        /// <summary>
        ///     Initializes a new instance of the BinaryFormatterAdapter class.
        /// </summary>
        public BinaryFormatterAdapter(ILogger logger, IAtlasMetrics atlasMetrics, IEnumerable<IMakeSerialisable> serialisationMakers)
        {
            this.logger = logger;
            this.atlasMetrics = atlasMetrics;
            this.serialisationMakers = serialisationMakers;
            this.binaryFormatter = new BinaryFormatter
                {
                    Binder = new TypeNameChangeDeserializationBinder()
                };
        }

        #region IBinaryFormatterAdapter Members

        /// <summary>
        /// IsGZipStream reads and rewinds the stream, so it must be seekable. The whole stream is
        /// then copied into memory before it is deserialised.
        /// </summary>
        public T DeserialiseWorkbookElement<T>(Stream fileStream)
        {
            try
            {
                //can't use a using because we need to keep fileStream open so use binaryformatter directly
                if (IsGZipStream(fileStream))
                {
                    using (this.atlasMetrics.GetMetricTimer(MetricDefinitions.DeserialiseWorkbook))
                        return DeserializeGZip<T>(fileStream);
                }
                using (this.atlasMetrics.GetMetricTimer(MetricDefinitions.DeserialiseWorkbook))
                    return Deserialize<T>(fileStream);
            }
            catch (Exception exception)
            {
                this.logger.Error(PlatformResources.WorkbookDeserializationErrorText, exception);
                throw new AtlasWorkbookDeserialisationException(PlatformResources.WorkbookDeserializationErrorText,
                                                                exception);
            }
        }

        public void SerialiseWorkbookElement<T>(Stream fileStream, T element) where T : EntityBase
        {
            // Types without the Serializable flag are rejected before anything is written.
            if (!typeof (T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }
            // Matching is on the exact type T, not on the element's runtime type. Two makers for
            // one type make SingleOrDefault throw, and because this happens outside the try block
            // the exception is not wrapped. A type with no maker is written unchanged.
            var serialisationMaker = this.serialisationMakers.SingleOrDefault(s => s.SerialisationType == typeof (T));
            if (serialisationMaker != null)
                serialisationMaker.MakeSerialisable(element);

            try
            {
                using (this.atlasMetrics.GetMetricTimer(MetricDefinitions.SerialiseWorkbook))
                    Serialize(fileStream, element);
            }
            catch (Exception exception)
            {
                logger.Error(PlatformResources.WorkbookSerializationErrorText, exception);
                throw new AtlasWorkbookSerialisationException(PlatformResources.WorkbookSerializationErrorText,
                                                              exception);
            }
        }

        #endregion

        private T Deserialize<T>(Stream stream)
        {
            using (var memStream = new MemoryStream())
            {
                // The buffer is sized to the full stream length and filled by one Read call from
                // the current position, then rewound. The length is cast to int.
                memStream.SetLength(stream.Length);
                stream.Read(memStream.GetBuffer(), 0, (int) stream.Length);
                memStream.Flush();
                memStream.Position = 0;
                return (T) binaryFormatter.Deserialize(memStream);
            }
        }

        /// <summary>
        /// Copies the stream into memory as Deserialize does, then decompresses it through a
        /// GZipStream. A new formatter with the same binder is built because this method is static.
        /// </summary>
        private static T DeserializeGZip<T>(Stream stream)
        {
            using (var memStream = new MemoryStream())
            {
                memStream.SetLength(stream.Length);
                stream.Read(memStream.GetBuffer(), 0, (int) stream.Length);
                memStream.Flush();
                memStream.Position = 0;
                using (var gzDecompressStream = new GZipStream(memStream, CompressionMode.Decompress))
                {
                    var formatter = new BinaryFormatter
                        {
                            Binder = new TypeNameChangeDeserializationBinder()
                        };
                    return (T) formatter.Deserialize(gzDecompressStream);
                }
            }
        }

        private static bool IsGZipStream(Stream input)
        {
            // Reads two bytes, rewinds to position 0 for the real read, and compares the bytes
            // with the GZip signature. A stream shorter than two bytes leaves zeros and is treated
            // as uncompressed.
            var header = new byte[2];
            input.Read(header, 0, 2);
            input.Position = 0;
            return header[0] == 0x1f && header[1] == 0x8b;
        }

        private void Serialize<T>(Stream stream, T item)
        {
            // Disposing the GZipStream writes the compressed trailer and also closes the caller's
            // stream, because leaveOpen is not set.
            using (var gZipStream = new GZipStream(stream, CompressionMode.Compress))
            {
                this.binaryFormatter.Serialize(gZipStream, item);
            }               
        }
    }
}
