/*
 * Creates a timer from an interval in nanoseconds, so 1 ms is 1,000,000; delayFirstTick defaults
 * to false.
 */
namespace RENVINIX.Atlas.Api.Timers
{
    public interface ITimerFactory
    {
        ITimer Create(long intervalInNanoseconds, bool delayFirstTick = false);
    }
}
