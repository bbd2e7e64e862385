/*
 * Creates throttles bound to the shared timer factory. Create starts the timer right away, while
 * CreateWithoutStarting leaves it stopped, with CanDoWork false, until Resume is called on the
 * throttle.
 */
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Timers;
using System;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.Data
{
    [ExcludeFromCodeCoverage]
    internal sealed class InvalidateThrottleFactory : IInvalidateThrottleFactory
    {
        private readonly ISharedTimerFactory sharedTimerFactory;

        public InvalidateThrottleFactory(ISharedTimerFactory sharedTimerFactory)
        {
            this.sharedTimerFactory = sharedTimerFactory;
        }

        public IInvalidateThrottle<T> Create<T>(Action<T> action, TimeSpan interval) where T : class
        {
            return new InvalidateThrottle<T>(action, interval, sharedTimerFactory, true);
        }

        public IInvalidateThrottle<T> CreateWithoutStarting<T>(Action<T> action, TimeSpan interval) where T : class
        {
            return new InvalidateThrottle<T>(action, interval, sharedTimerFactory, false);
        }
    }
}
