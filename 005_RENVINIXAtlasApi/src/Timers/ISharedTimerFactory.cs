/*
 * Creates timers from an interval and a callback, either started already or left for the caller to
 * enable.
 */
using System;

namespace RENVINIX.Atlas.Api.Timers
{
    public interface ISharedTimerFactory
    {
        ISharedTimer CreateAndStartTimer(TimeSpan interval, Action callBackAction);

        ISharedTimer CreateTimer(TimeSpan interval, Action callBackAction);
    }
}
