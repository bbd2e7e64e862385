/*
 * Accepts posted reference-type values, with pause, resume, an adjustable interval and disposal.
 */
using System;

namespace RENVINIX.Atlas.Api.Data
{
  public interface IInvalidateThrottle<in T> : IDisposable where T : class
  {
    bool CanDoWork { get; }

    void Pause();
    void Post(T latestValue);
    void Resume();
    void UpdateInterval(TimeSpan interval);
  }
}
