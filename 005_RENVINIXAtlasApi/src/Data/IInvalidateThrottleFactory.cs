/*
 * Wraps an action and interval in a throttle, started at once or, through CreateWithoutStarting,
 * not yet started.
 */
using System;
namespace RENVINIX.Atlas.Api.Data
{
  public interface IInvalidateThrottleFactory
  {
    IInvalidateThrottle<T> Create<T>(Action<T> action, TimeSpan interval) where T : class;
    IInvalidateThrottle<T> CreateWithoutStarting<T>(Action<T> action, TimeSpan interval) where T : class;
  }
}
