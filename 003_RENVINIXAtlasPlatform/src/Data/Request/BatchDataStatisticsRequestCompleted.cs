namespace RENVINIX.Atlas.Platform.Data.Request
{
    using System;
    using Api.Signals;

    using Api.Core.Signals;
    /// <summary>
    /// A signal containing the id of the batch request that was completed
    /// </summary>
    internal sealed class BatchDataStatisticsRequestCompleted : ISignal
    {
        public BatchDataStatisticsRequestCompleted(object taskId)
        {
            TaskId = taskId;
        }

        /// <summary>
        ///     Gets the id of the signal
        /// </summary>
        public Guid SignalId => SignalIds.BatchDataStatisticsRequestCompletedId;

        public object TaskId { get; }
    }
}
