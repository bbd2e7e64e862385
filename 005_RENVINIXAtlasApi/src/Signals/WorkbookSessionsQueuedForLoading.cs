using System;
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Emitted when the workbook has queued sessions for loading.
    /// </summary>
    public sealed class WorkbookSessionsQueuedForLoading : SignalBase
    {
        /// <summary>
        /// The sequence is stored as given and is not copied, so a lazy query runs again on each
        /// enumeration.
        /// </summary>
        public WorkbookSessionsQueuedForLoading(IEnumerable<Guid> instanceIdentifiers)
        {
            this.InstanceIdentifiers = instanceIdentifiers;
        }

        public IEnumerable<Guid> InstanceIdentifiers { get; }
    }
}
