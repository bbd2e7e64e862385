/*
 * Context for one unit of work: its Guid, first and last flags, a cancellation token, the options,
 * and whether long-running work is in progress.
 */
using System;
using System.Threading;

namespace RENVINIX.Atlas.Api.Work
{
    public interface IProcessorContext
    {
        bool IsFirst { get; }
        bool IsLast { get; }
        bool IsLongRunningWorkInProgress { get; }
        IProcessorOptions Options { get; }
        CancellationToken Token { get; }
        Guid WorkId { get; }
    }
}
