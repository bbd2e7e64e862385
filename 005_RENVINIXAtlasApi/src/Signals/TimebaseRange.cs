using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Set the time base range to the length specified.
    /// The time base adjusts to show the amount of data requested.
    /// </summary>
    public sealed class TimebaseRange : SignalBase<long>
    {
        /// <param name="length">Length in Ticks</param>
        public TimebaseRange(long length) : base(length)
        {
        }
    }
}
