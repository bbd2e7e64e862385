using System;

namespace RENVINIX.Atlas.Api.Timers
{
    /// <summary>
    /// A timer tick: the state the timer was given and the nanoseconds since the previous tick.
    /// </summary>
    public class TimerEventArgs : EventArgs
    {
        public TimerEventArgs(object state, long nanosecondsElapsed)
        {
            this.State = state;
            this.NanosecondsElapsed = nanosecondsElapsed;
        }

        public long NanosecondsElapsed { get; }

        public object State { get; }
    }
}
