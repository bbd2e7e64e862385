/*
 * Reads and writes Workbook objects to and from files by path, building a new XmlSerializer on
 * each call. Deserialize opens the file through the file system provider with read sharing, traces
 * any failure and rethrows it unchanged. Serialize writes directly with a StreamWriter, and it
 * logs and wraps any failure in an AtlasWorkbookLoadException.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Platform.Properties;
using System;
using System.IO;
using System.Xml.Serialization;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks
{
    public class XmlWorkbookSerializer : ISerializer<Workbook>
    {
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;

        public XmlWorkbookSerializer(ILogger logger, IFileSystemProvider fileSystemProvider)
        {
            this.logger = logger;
            this.fileSystemProvider = fileSystemProvider;
        }

        /// <summary>
        /// The using block disposes the opened file even when deserialization throws, and the bare
        /// throw keeps the original exception and its stack trace.
        /// </summary>
        public Workbook Deserialize(string filePath)
        {
            try
            {
                using (var reader = this.fileSystemProvider.OpenFile(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var serializer = new XmlSerializer(typeof(Workbook));
                    return (Workbook)serializer.Deserialize(reader.Stream);
                }
            }
            catch (Exception exception)
            {
                this.logger.Trace("Error deserializing workbook:", exception);
                throw;
            }
        }

        /// <summary>
        /// The serializer is built outside the try, so a failure there is not wrapped. The
        /// StreamWriter creates or overwrites the file without going through fileSystemProvider.
        /// </summary>
        public void Serialize(string filePath, Workbook instance)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Workbook));
            try
            {
                using (var writer = new StreamWriter(filePath))
                {
                    serializer.Serialize(writer, instance);
                }
            }
            catch (Exception exception)
            {
                logger.Error(PlatformResources.WorkbookSerializationErrorText, exception);
                throw new AtlasWorkbookLoadException(PlatformResources.WorkbookSerializationErrorText, exception);
            }
        }
    }
}
