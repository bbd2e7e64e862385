using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Carries the new cursor point, in nanoseconds.
    /// </summary>
    public class PointChangedEventArgs : EventArgs
    {
        public PointChangedEventArgs(long point)
        {
            this.Point = point;
        }

        public long Point { get; }
    }
}
