/*
 * Signal types that report workflow outcomes. Every faulted signal carries the AggregateException
 * given to its constructor as the base signal's data and adds nothing else. Because they all share
 * that payload type, the class itself identifies which workflow failed, so a handler subscribes to
 * the specific type it cares about. The load cancellation signal derives from the non-generic base
 * and carries no data.
 */
using System;
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Platform.Data.Signals
{
    /// <summary>
    /// A new workflow failure needs its own sealed class in this pattern, rather than reusing
    /// another type, so that handlers can tell failures apart.
    /// </summary>
    internal sealed class GetBatchDataStatisticsWorkflowFaulted : SignalBase<AggregateException>
    {
        public GetBatchDataStatisticsWorkflowFaulted(AggregateException data) : base(data)
        {
        }
    }

    internal sealed class GetCompositeBatchDataWorkflowFaulted : SignalBase<AggregateException>
    {
        public GetCompositeBatchDataWorkflowFaulted(AggregateException data) : base(data)
        {
        }
    }

    internal sealed class GetCompositeBatchSampleDataWorkflowFaulted : SignalBase<AggregateException>
    {
        public GetCompositeBatchSampleDataWorkflowFaulted(AggregateException data) : base(data)
        {
        }
    }

    internal sealed class GetCompositeDataWorkflowFaulted : SignalBase<AggregateException>
    {
        public GetCompositeDataWorkflowFaulted(AggregateException data) : base(data)
        {
        }
    }

    internal sealed class GetCompositeSampleDataWorkflowFaulted : SignalBase<AggregateException>
    {
        public GetCompositeSampleDataWorkflowFaulted(AggregateException data) : base(data)
        {
        }
    }

    internal sealed class GetDataStatisticsWorkflowFaulted : SignalBase<AggregateException>
    {
        public GetDataStatisticsWorkflowFaulted(AggregateException data) : base(data)
        {
        }
    }

    internal sealed class GetDataWorkflowFaulted : SignalBase<AggregateException>
    {
        public GetDataWorkflowFaulted(AggregateException data) : base(data)
        {
        }
    }

    internal sealed class GetEosStatisticsWorkflowFaulted : SignalBase<AggregateException>
    {
        public GetEosStatisticsWorkflowFaulted(AggregateException data) : base(data)
        {
        }
    }

    internal sealed class GetSampleDataWorkflowFaulted : SignalBase<AggregateException>
    {
        public GetSampleDataWorkflowFaulted(AggregateException data) : base(data)
        {
        }
    }

    /// <summary>
    /// Has no payload, since a cancelled load has no exception to report; it is kept separate from
    /// SessionLoadWorkflowFaulted.
    /// </summary>
    internal sealed class SessionLoadCancelled : SignalBase
    {
    }

    /// <summary>
    /// Load and unload failures use separate types, so a handler for one never receives the other.
    /// </summary>
    internal sealed class SessionLoadWorkflowFaulted : SignalBase<AggregateException>
    {
        public SessionLoadWorkflowFaulted(AggregateException data) : base(data)
        {
        }
    }

    internal sealed class SessionUnloadWorkflowFaulted : SignalBase<AggregateException>
    {
        public SessionUnloadWorkflowFaulted(AggregateException data) : base(data)
        {
        }
    }
}
