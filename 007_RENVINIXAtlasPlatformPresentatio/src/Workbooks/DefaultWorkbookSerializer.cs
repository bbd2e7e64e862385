using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using JetBrains.Annotations;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Platform.FileSystem;
using RENVINIX.Atlas.Platform.Properties;
using RENVINIX.Atlas.Platform.Services;
using Newtonsoft.Json;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks
{
	/// <summary>
	/// Workbook files are gzip-compressed UTF-8 JSON that carries .NET type names.
	/// </summary>
	public class DefaultWorkbookSerializer : ISerializer<Workbook>
	{
		private readonly IFileSystemProvider fileSystemProvider;
		private readonly ILogger logger;
		private readonly IWorkbookCleanupService workbookCleanupService;

		public DefaultWorkbookSerializer(
			[NotNull] ILogger logger,
			[NotNull] IWorkbookCleanupService workbookCleanupService,
			[NotNull] IFileSystemProvider fileSystemProvider)
		{
			this.logger = logger;
			this.workbookCleanupService = workbookCleanupService;
			this.fileSystemProvider = fileSystemProvider;
		}

		public Workbook Deserialize(string filePath)
		{
			try
			{
				using (IFileStreamAdapter fileStreamAdapter = this.fileSystemProvider.OpenFile(
					filePath,
					FileMode.Open,
					FileAccess.Read,
					FileShare.Read))
				{
					Workbook missionElementWorkbook;

					using (MemoryStream memoryStream = new MemoryStream())
					{
						// SetLength grows the internal buffer so that GetBuffer below exposes room
						// for the whole file.
						memoryStream.SetLength(fileStreamAdapter.Stream.Length);
						fileStreamAdapter.Stream.Read(memoryStream.GetBuffer(), 0, (int)fileStreamAdapter.Stream.Length);
						memoryStream.Flush();
						memoryStream.Position = 0; // setting this is critical for reads from the gzip memory stream to succeed ...

						using (GZipStream compressionStream = new GZipStream(memoryStream, CompressionMode.Decompress))
						{
							MemoryStream decompressedStream = new MemoryStream();
							// The GZipStream doesn't like read/write - it flushes things out at random times and messes up our offsets. So
							// first read ALL the data out of the memoryStream into the compressionStream, flush it, then read it all back
							// out of the compressionStream into a different memoryStream.
							compressionStream.CopyTo(decompressedStream);
							TypeNameChangeSerializationBinder binder = new TypeNameChangeSerializationBinder();
							decompressedStream.Position = 0; // setting this is critical for reads from the gzip memory stream to succeed ...
							byte[] data = decompressedStream.GetBuffer();
							string jsonString = Encoding.UTF8.GetString(data, 0, data.Length);
							JsonSerializerSettings settings = new JsonSerializerSettings
							{
								TypeNameHandling = TypeNameHandling.All,
								SerializationBinder = binder
							};
							// All honours every $type in the input, including those written with
							// Auto. The binder is the same type that Serialize uses.
							missionElementWorkbook = JsonConvert.DeserializeObject<Workbook>(jsonString, settings);
							decompressedStream.Dispose();
						}
					}

					// Always cleanup the workbook after deserialization.
					this.workbookCleanupService.CleanupWorkbook(missionElementWorkbook);
					return missionElementWorkbook;
				}
			}
			catch (FileNotFoundException e)
			{
				this.logger.Error("Workbook Not found: " + filePath, e);
				// A missing file is rethrown after logging. Every other failure is logged and
				// yields null.
				throw;
			}
			catch (Exception e)
			{
				this.logger.Error(
					"Error deserializing workbook:",
					e);
			}

			return null;
		}

		public void Serialize(string filePath, Workbook instance)
		{
			try
			{
				// Let the code unzip this and view it. Why? Because the text representation might be useful. This is used both when we
				// write to mission element files and to the MCT, and in both cases it's stinking annoying to have to unzip it just to
				// read it.
				Formatting formatting = Formatting.Indented;
				// I don't really want to convert to a _string_ first, but JsonConvert insists upon this.
				JsonSerializerSettings settings = new JsonSerializerSettings
				{
					TypeNameHandling = TypeNameHandling.Auto,
					SerializationBinder = new TypeNameChangeSerializationBinder()
				};
				// Auto writes $type only where the runtime type differs from the declared type.
				string jsonString = JsonConvert.SerializeObject(instance, formatting, settings);

				// With leaveOpen false, disposing the gzip stream also closes the file stream
				// after the compressed data is written.
				using (GZipStream compressionStream = new GZipStream(
					new StreamWriter(filePath).BaseStream,
					CompressionMode.Compress,
					leaveOpen: false))
				{
					// Ok, lets write to it.  I don't like calling this a string (it's Unicode) - this better be UTF8, but what can you do?
					byte[] dataAsByteArray = Encoding.UTF8.GetBytes(jsonString);
					compressionStream.Write(dataAsByteArray, 0, dataAsByteArray.Length);
				}
			}
			catch (Exception e)
			{
				// Any failure is logged and rethrown as AtlasWorkbookLoadException, carrying the
				// original exception.
				this.logger.Error(PlatformResources.WorkbookSerializationErrorText, e);
				throw new AtlasWorkbookLoadException(PlatformResources.WorkbookSerializationErrorText, e);
			}
		}
	}
}
