using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Event args for <see cref="ISessionProcessor.ProgressSessionProcessingStatusUpdate" />.
    /// </summary>
    public class ProgressSessionProcessingStatusUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Create an event args with no progress data.
        /// </summary>
        public ProgressSessionProcessingStatusUpdateEventArgs(SessionProcessingStatus status)
        {
            // Without progress data, both file counts stay at zero, which is the same as an
            // explicit 0 of 0.
            Status = status;
        }

        /// <summary>
        /// Create an event args with progress data.
        /// </summary>
        public ProgressSessionProcessingStatusUpdateEventArgs(SessionProcessingStatus status, int numberOfFilesProcessed, int numberOfFilesToProcess)
        {
            // The counts are stored as given, without range checks; 3 of 10 files is simply 3 and
            // 10.
            Status = status;
            NumberOfFilesProcessed = numberOfFilesProcessed;
            NumberOfFilesToProcess = numberOfFilesToProcess;
        }

        /// <summary>
        /// The status of the progress.
        /// </summary>
        public SessionProcessingStatus Status { get; }
        /// <summary>
        /// Progress - the number of processed files.
        /// </summary>
        public int NumberOfFilesProcessed { get; }
        /// <summary>
        /// Progress - the number of files to process.
        /// </summary>
        public int NumberOfFilesToProcess { get; }
    }
}
