/*
 * Turns SQL Race session-processing progress into the client's StatusUpdate event. Internal is a
 * System.Progress whose callback converts each update's status to the client enum. For the four
 * statuses that carry counts, the callback casts the update to its subclass and passes on the
 * processed and total file counts; any other status is sent with the status only. Because
 * System.Progress raises its callback asynchronously, subscribers are notified after Report
 * returns, on the SynchronizationContext captured in the constructor or on the thread pool if
 * there is none.
 */
namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    using RENVINIX.Atlas.Api.Data.Sessions;
    using MESL.SqlRace.Domain.SessionProcessing;
    using System;
    using SessionProcessingStatus = RENVINIX.Atlas.Api.Data.Sessions.SessionProcessingStatus;

    internal sealed class ProgressSessionProcessingStatusUpdate : IProgressSessionProcessingStatusUpdate, ISqlRaceWrapper<System.IProgress<SessionProcessingStatusUpdate>>
    {
        public ProgressSessionProcessingStatusUpdate()
        {
            // Created in the constructor, so the SynchronizationContext of the thread that builds
            // this object decides where StatusUpdate handlers run.
            Internal = new System.Progress<SessionProcessingStatusUpdate>(HandleSessionProcessingStatusUpdate);
        }

        public event EventHandler<ProgressSessionProcessingStatusUpdateEventArgs> StatusUpdate;

        public System.IProgress<SessionProcessingStatusUpdate> Internal { get; }

        public void ReportSessionProcessingStatusLoadingUnprocessedSessions(int numberOfFilesProcessed, int numberOfFilesToProcess)
        {
            // Goes through Internal so client-made reports reach subscribers the same way as
            // library ones; for example, (3, 10) raises StatusUpdate with
            // LoadingUnprocessedSessions, 3 and 10.
            Internal.Report(new SessionProcessingStatusLoadingUnprocessedSessions(numberOfFilesProcessed, numberOfFilesToProcess));
        }

        private void HandleSessionProcessingStatusUpdate(SessionProcessingStatusUpdate update)
        {
            // The library numbers its statuses like the client does.
            var status = (SessionProcessingStatus)update.Status;

            // Each counted case casts to the matching subclass, so an update whose Status does not
            // match its runtime type throws InvalidCastException inside the progress callback.
            switch (status)
            {
                case SessionProcessingStatus.CachingNewSessionData:
                    SessionProcessingStatusCachingNewSessions cachingNewSessions = (SessionProcessingStatusCachingNewSessions)update;
                    StatusUpdate?.Invoke(this, new ProgressSessionProcessingStatusUpdateEventArgs(status, cachingNewSessions.NumberOfFilesProcessed, cachingNewSessions.NumberOfFilesToProcess));
                    break;
                case SessionProcessingStatus.CalculatingSessionKeysToProcess:
                    SessionProcessingStatusCalculatingSessionKeys calculatingSessionKeys = (SessionProcessingStatusCalculatingSessionKeys)update;
                    StatusUpdate?.Invoke(this, new ProgressSessionProcessingStatusUpdateEventArgs(status, calculatingSessionKeys.NumberOfFilesProcessed, calculatingSessionKeys.NumberOfFilesToProcess));
                    break;
                case SessionProcessingStatus.LoadingUnprocessedSessions:
                    SessionProcessingStatusLoadingUnprocessedSessions loadingUnprocessedSessions = (SessionProcessingStatusLoadingUnprocessedSessions)update;
                    StatusUpdate?.Invoke(this, new ProgressSessionProcessingStatusUpdateEventArgs(status, loadingUnprocessedSessions.NumberOfFilesProcessed, loadingUnprocessedSessions.NumberOfFilesToProcess));
                    break;
                case SessionProcessingStatus.RemovingStaleCacheEntries:
                    SessionProcessingStatusRemovingStaleCacheEntries removingStaleCacheEntries = (SessionProcessingStatusRemovingStaleCacheEntries)update;
                    StatusUpdate?.Invoke(this, new ProgressSessionProcessingStatusUpdateEventArgs(status, removingStaleCacheEntries.NumberOfFilesProcessed, removingStaleCacheEntries.NumberOfFilesToProcess));
                    break;
                default:
                    // Statuses not listed above carry no file counts, so the event is raised with
                    // the status alone.
                    StatusUpdate?.Invoke(this, new ProgressSessionProcessingStatusUpdateEventArgs(status));
                    break;
            }
        }
    }
}
