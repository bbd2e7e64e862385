using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Names the updateable whose statistics were added to the update loop statistics.
    /// </summary>
    public class UpdateableStatsAddedEventArgs : EventArgs
    {
        public UpdateableStatsAddedEventArgs(Guid instanceId)
        {
            this.InstanceId = instanceId;
        }

        public Guid InstanceId { get; }
    }

    /// <summary>
    /// Names the updateable whose statistics were removed from the update loop statistics.
    /// </summary>
    public class UpdateableStatsRemovedEventArgs : EventArgs
    {
        public UpdateableStatsRemovedEventArgs(Guid instanceId)
        {
            this.InstanceId = instanceId;
        }

        public Guid InstanceId { get; }
    }
}
