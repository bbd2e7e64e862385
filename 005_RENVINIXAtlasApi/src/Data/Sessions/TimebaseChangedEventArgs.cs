using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Carries the new timebase of a composite session, and that session.
    /// </summary>
    public class TimebaseChangedEventArgs : EventArgs
    {
        public TimebaseChangedEventArgs(IDataRange timebase, ICompositeSessionController compositeSession)
        {
            this.Timebase = timebase;
            this.CompositeSession = compositeSession;
        }

        public ICompositeSessionController CompositeSession { get; }

        public IDataRange Timebase { get; }
    }
}
