/*
 * Holds one StreamWriter for a file name. InitialiseStreamWriter must be called before
 * GetStreamWriter or Close. If it hits an IOException, the error is only logged and the field
 * keeps its previous value.
 */
using System.IO;
using JetBrains.Annotations;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks
{
	internal sealed class TextWriterAdapter : ITextWriterAdapter
	{
		private readonly ILogger logger;

		private StreamWriter textWriter;

		public TextWriterAdapter(
			[NotNull] ILogger logger)
		{
			this.logger = logger;
		}

		public void Close()
		{
			this.textWriter.Close();
		}

		public StreamWriter GetStreamWriter()
		{
			return this.textWriter;
		}

		public void InitialiseStreamWriter(
			string fileName)
		{
			try
			{
				this.textWriter = new StreamWriter(fileName);
			}
			catch (IOException)
			{
				this.logger.Error("Unable to Initialize stream writer for {0}", fileName);
			}
		}
	}
}
