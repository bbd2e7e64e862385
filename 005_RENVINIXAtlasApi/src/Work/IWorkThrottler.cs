/*
 * Declares a throttler contract and a factory with twelve overloads that build one from
 * combinations of initial delay, update interval, maximum update interval and a catchUp flag.
 */
using System;

namespace RENVINIX.Atlas.Api.Work
{
    public interface IWorkThrottlerFactory
    {
        IWorkThrottler CreateWorkThrottler();
        IWorkThrottler CreateWorkThrottler(bool catchUp);
        IWorkThrottler CreateWorkThrottler(TimeSpan updateInterval);
        IWorkThrottler CreateWorkThrottler(TimeSpan updateInterval, bool catchUp);
        IWorkThrottler CreateWorkThrottler(TimeSpan updateInterval, TimeSpan maxUpdateInterval);
        IWorkThrottler CreateWorkThrottler(TimeSpan updateInterval, TimeSpan maxUpdateInterval, bool catchUp);

        /// <summary>
        /// Both method names offer the same shapes, such as (TimeSpan) and (TimeSpan, bool). Only
        /// the name tells whether the first TimeSpan is initialDelay or updateInterval, since C#
        /// overloads cannot differ by parameter name alone.
        /// </summary>
        IWorkThrottler CreateWorkThrottlerWithInitialDelay(TimeSpan initialDelay);
        IWorkThrottler CreateWorkThrottlerWithInitialDelay(TimeSpan initialDelay, bool catchUp);
        IWorkThrottler CreateWorkThrottlerWithInitialDelay(TimeSpan initialDelay, TimeSpan updateInterval);
        IWorkThrottler CreateWorkThrottlerWithInitialDelay(TimeSpan initialDelay, TimeSpan updateInterval, bool catchUp);
        IWorkThrottler CreateWorkThrottlerWithInitialDelay(TimeSpan initialDelay, TimeSpan updateInterval, TimeSpan maxUpdateInterval);
        IWorkThrottler CreateWorkThrottlerWithInitialDelay(TimeSpan initialDelay, TimeSpan updateInterval, TimeSpan maxUpdateInterval, bool catchUp);
    }

    /// <summary>
    /// CanWorkProceed is read-only, while both intervals have setters, so timing can be changed
    /// after the factory returns the throttler.
    /// </summary>
    public interface IWorkThrottler
    {
        bool CanWorkProceed { get; }

        TimeSpan UpdateInterval { get; set; }
        TimeSpan MaximumUpdateInterval { get; set; }
    }
}
