using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to remove recorder from the current <see cref="Model.Workbook"/> given the <see cref="Guid"/> recorder Id.
    /// </summary>
    public sealed class RemoveRecorderFromWorkbook : SignalBase<Guid>
    {
        /// <summary>
        /// Identifies the recorder by its Guid, not by an object reference.
        /// </summary>
        public RemoveRecorderFromWorkbook(Guid recorderId) : base(recorderId)
        {
        }
    }
}
