/*
 * Wraps XmlSerializer to build Display, Page and Workbook objects from XML text or a file stream,
 * and to write a Workbook to a text writer. Each deserialise call first replaces the single shared
 * serializer field with one for its target type. Serialize uses whichever serializer was set last,
 * so InitialiseSerialiser(typeof(Workbook)) or a workbook deserialisation must come before it.
 * Failures are logged and rethrown as Atlas workbook exceptions that carry the original exception
 * as the inner exception.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Properties;
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks
{
	internal sealed class XmlSerializerAdapter : IXmlSerializerAdapter
	{
		#region Private Fields

		private readonly ILogger logger;
		/// <summary>
		/// Replaced by every InitialiseSerialiser call and stays null until the first one.
		/// </summary>
		private XmlSerializer xmlSerializer;

		#endregion

		#region Constructors

		public XmlSerializerAdapter(ILogger logger)
		{
			this.logger = logger;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The text is encoded as UTF-8 into an in-memory stream, which is disposed before the
		/// method returns.
		/// </summary>
		public Display DeserialiseDisplay(string displayXml)
		{
			this.InitialiseSerialiser(typeof(Display));

			try
			{
				using (var reader = new MemoryStream(Encoding.UTF8.GetBytes(displayXml)))
				{
					return this.Deserialize<Display>(reader);
				}
			}
			catch (Exception exception)
			{
				this.logger.Error(PlatformResources.PageDeserializationErrorText, exception);
				throw new AtlasWorkbookDeserialisationException(PlatformResources.PageDeserializationErrorText, exception);
			}
		}

		public Api.Model.Page DeserialisePage(string pageXml)
		{
			this.InitialiseSerialiser(typeof(Api.Model.Page));

			try
			{
				using (var reader = new MemoryStream(Encoding.UTF8.GetBytes(pageXml)))
				{
					return this.Deserialize<Api.Model.Page>(reader);
				}
			}
			catch (Exception exception)
			{
				this.logger.Error(PlatformResources.PageDeserializationErrorText, exception);
				throw new AtlasWorkbookDeserialisationException(PlatformResources.PageDeserializationErrorText, exception);
			}
		}

		public Workbook DeserialiseWorkbook(string workbookXml)
		{
			this.InitialiseSerialiser(typeof(Workbook));

			try
			{
				using (var reader = new MemoryStream(Encoding.UTF8.GetBytes(workbookXml)))
				{
					return this.Deserialize<Workbook>(reader);
				}
			}
			catch (Exception exception)
			{
				this.logger.Error(PlatformResources.WorkbookDeserializationErrorText, exception);
				throw new AtlasWorkbookDeserialisationException(PlatformResources.WorkbookDeserializationErrorText, exception);
			}
		}

		/// <summary>
		/// The adapter must itself be a Stream, or the cast throws InvalidCastException, which is
		/// wrapped like any other failure. The stream is not disposed here.
		/// </summary>
		public Workbook DeserialiseWorkbook(IFileStreamAdapter fileStream)
		{
			this.InitialiseSerialiser(typeof(Workbook));

			try
			{
				return this.Deserialize<Workbook>((Stream)fileStream);
			}
			catch (Exception exception)
			{
				this.logger.Error(PlatformResources.WorkbookDeserializationErrorText, exception);
				throw new AtlasWorkbookDeserialisationException(PlatformResources.WorkbookDeserializationErrorText, exception);
			}
		}

		public void InitialiseSerialiser(Type objectType)
		{
			this.xmlSerializer = new XmlSerializer(objectType);
		}

		/// <summary>
		/// If no serializer has been set, the NullReferenceException is wrapped in an
		/// AtlasWorkbookLoadException. The writer is neither flushed nor disposed here.
		/// </summary>
		public void Serialize(ITextWriterAdapter textWriter, Workbook workbook)
		{
			try
			{
				this.xmlSerializer.Serialize(textWriter.GetStreamWriter(), workbook);
			}
			catch (Exception exception)
			{
				logger.Error(PlatformResources.WorkbookSerializationErrorText, exception);
				throw new AtlasWorkbookLoadException(PlatformResources.WorkbookSerializationErrorText, exception);
			}
		}

		#endregion

		#region Private Methods

		private T Deserialize<T>(Stream stream)
		{
			return (T)this.xmlSerializer.Deserialize(stream);
		}

		#endregion
	}
}
