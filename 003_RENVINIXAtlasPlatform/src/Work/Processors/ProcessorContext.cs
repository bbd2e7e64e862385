/*
 * Holds the per-item state a ProcessorBase hands to its delegates. The work id and options are
 * fixed at construction. The first/last flags, the queue-wide long-running state and the token are
 * rewritten for each accepted item.
 */
using System;
using System.Threading;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal sealed class ProcessorContext : IProcessorContext
    {
        public ProcessorContext(Guid workId, IProcessorOptions options)
        {
            WorkId = workId;
            Options = options;
        }

        #region Public

        /// <summary>
        /// One instance is reused across items, so values read later belong to the most recent
        /// item.
        /// </summary>
        public bool IsFirst { get; set; }

        public bool IsLast { get; set; }

        public bool IsLongRunningWorkInProgress { get; set; }

        public IProcessorOptions Options { get; }

        public CancellationToken Token { get; set; }

        public Guid WorkId { get; }

        #endregion
    }
}
