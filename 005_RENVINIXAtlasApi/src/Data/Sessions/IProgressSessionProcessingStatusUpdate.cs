/*
 * Contract for reporting progress while unprocessed sessions load, as a processed count against a
 * total, with StatusUpdate raised for listeners.
 */
using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface IProgressSessionProcessingStatusUpdate
	{
		event EventHandler<ProgressSessionProcessingStatusUpdateEventArgs> StatusUpdate;
		void ReportSessionProcessingStatusLoadingUnprocessedSessions(int numberOfFilesProcessed, int numberOfFilesToProcess);
	}
}
